/*
 * Product model filled by DtoProdutoConverter, which does not set Grupo or GrupoID, so they stay
 * empty and 0.
 */
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class Produto : IEntidade<Produto, DTOs.Produto.ProdutoCompletoItemResponse>
    {
        public double ID { get; set; }
        public string Nome { get; set; } = string.Empty;
        public string Codigo { get; set; } = string.Empty;
        public string Grupo { get; set; } = string.Empty;
        public double Preco { get; set; }
        public string Marca { get; set; } = string.Empty;
        public double GrupoID { get; set; }
        public double PesoLiquido { get; set; }
        public double PesoBruto { get; set; }
        /// <summary>
        /// Data em que o Produto foi importado
        /// </summary>
        public DateTime DataImportacao { get; set; } 
    }
}
