/*
 * Customer model filled by DtoClienteConverter from the API's full contact record. Text fields
 * start empty, and the address fields stay empty when the record carries no general address. ID is
 * a double, as in the other models.
 */
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class Cliente : IEntidade<Cliente, DTOs.Cliente.ClienteCompletoItemResponse>
    {
        public double ID { get; set; }
        public string Nome { get; set; } = string.Empty;
        /// <summary>
        /// Holds the contact's document number as the API sends it, with no formatting or check of
        /// its length.
        /// </summary>
        public string Cnpj { get; set; } = string.Empty;
        public string Telefone { get; set; } = string.Empty;
        public string Celular { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Endereco { get; set; } = string.Empty;
        public string Bairro { get; set; } = string.Empty;
        public string Numero { get; set; } = string.Empty;
        public string Cidade { get; set; } = string.Empty;
        public string Estado { get; set; } = string.Empty;
        public string Situacao { get; set; } = string.Empty;
        public string CEP { get; set; } = string.Empty;
    }
}
