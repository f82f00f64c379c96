/*
 * Contact records: the short one listed by contatos and the full one read by id.
 */
namespace BlingImportador.DTOs.Cliente
{
    /// <summary>
    /// A listed contact carries only its id, so its other fields come from the full record.
    /// </summary>
    public class ClienteResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
    }

    /// <summary>
    /// Strings start empty, so a field absent from the JSON reads as empty, not null; only endereco
    /// can stay null.
    /// </summary>
    public class ClienteCompletoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public string telefone { get; set; } = string.Empty;
        public string celular { get; set; } = string.Empty;
        public string numeroDocumento { get; set; } = string.Empty;
        public string situacao { get; set; } = string.Empty;
        /// <summary>
        /// The address sits two levels down, under endereco then geral, so a reader must null-check
        /// both.
        /// </summary>
        public ClienteEndereco? endereco { get; set; }
    }

    public class ClienteEndereco
    {
        public ClienteEnderecoGeral? geral { get; set; }
    }

    public class ClienteEnderecoGeral
    {
        /// <summary>
        /// Every address part is a string, cep and numero included, so leading zeros and letters
        /// survive.
        /// </summary>
        public string endereco { get; set; } = string.Empty;
        public string bairro { get; set; } = string.Empty;
        public string numero { get; set; } = string.Empty;
        public string municipio { get; set; } = string.Empty;
        public string uf { get; set; } = string.Empty;
        public string cep { get; set; } = string.Empty;
    }
}
