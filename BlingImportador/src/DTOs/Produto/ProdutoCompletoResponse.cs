/*
 * Describes the full product record returned by the API as a tree of plain settable classes.
 * ProdutoCompletoItemResponse is the root and holds nested objects for stock limits, dimensions,
 * tax data, media, structure, custom fields and variations. ProdutoCompletoResponse places that
 * root in the generic single-item envelope, so deserialization fills either data or error. Scalar
 * properties start at 0 or an empty string and lists start empty, so a key missing from the JSON
 * leaves those values rather than null. Nested objects stay null unless their key is present.
 */
namespace BlingImportador.DTOs.Produto
{
    /// <summary>
    /// Adds no members; it fixes the generic envelope to the full product item so one concrete type
    /// can be named when deserializing.
    /// </summary>
    public class ProdutoCompletoResponse : ApiResponse<ProdutoCompletoItemResponse> { }

    public class Categoria
    {
        public double id { get; set; }
    }

    public class Estoque
    {
        /// <summary>
        /// These defaults only apply when a key is missing, so a value of 0 cannot tell an unset
        /// limit from one actually sent as 0.
        /// </summary>
        public double minimo { get; set; } = 0;
        public double maximo { get; set; } = 0;
        public double crossdocking { get; set; } = 0;
        public string localizacao { get; set; } = string.Empty;
    }

    public class Dimensoes
    {
        public double largura { get; set; } = 0;
        public double altura { get; set; } = 0;
        public double profundidade { get; set; } = 0;
        public double unidadeMedida { get; set; } = 0;
    }


    public class GrupoProduto
    {
        public double id { get; set; }
    }

    public class Tributacao
    {
        public double origem { get; set; } = 0;
        public string nFCI { get; set; } = string.Empty;
        public string ncm { get; set; } = string.Empty;
        public string cest { get; set; } = string.Empty;
        public string codigoListaServicos { get; set; } = string.Empty;
        public string spedTipoItem { get; set; } = string.Empty;
        public string codigoItem { get; set; } = string.Empty;
        public string codigoExcecaoTipi { get; set; } = string.Empty;
        public string classeEnquadramentoIpi { get; set; } = string.Empty;
        public string codigoSeloIpi { get; set; } = string.Empty;
        public double valorIpiFixo { get; set; } = 0;
        public double valorPisFixo { get; set; } = 0;
        public double valorCofinsFixo { get; set; } = 0;
        public string codigoANP { get; set; } = string.Empty;
        public string descricaoANP { get; set; } = string.Empty;
        public double percentualGLP { get; set; } = 0;
        public double percentualGasNacional { get; set; } = 0;
        public double percentualGasImportado { get; set; } = 0;
        public double valorPartida { get; set; } = 0;
        public double tipoArmamento { get; set; } = 0;
        public string descricaoCompletaArmamento { get; set; } = string.Empty;
        public string dadosAdicionais { get; set; } = string.Empty;
        public double valorBaseStRetencao { get; set; } = 0;
        public double valorStRetencao { get; set; } = 0;
        public double valorICMSSubstituto { get; set; } = 0;
        public double percentualTributos { get; set; } = 0;
        public GrupoProduto? grupoProduto { get; set; }
    }

    public class Video
    {
        public string url { get; set; } = string.Empty;
    }
    public class Externa
    {
        public string link { get; set; } = string.Empty;
    }

    public class Imagens
    {
        /// <summary>
        /// Starts as an empty list, so iterating externas needs no null check when the key is
        /// absent.
        /// </summary>
        public List<Externa> externas { get; set; } = [];
    }
    public class Midia
    {
        public Video? video { get; set; }
        public Imagens? imagens { get; set; }
    }

    public class LinhaProduto
    {
        public double id { get; set; }
    }

    public class Estrutura
    {
        public string tipoEstoque { get; set; } = string.Empty;
        public string lancamentoEstoque { get; set; } = string.Empty;
        /// <summary>
        /// Typed as object, so System.Text.Json fills each element as a JsonElement; callers must
        /// read it through that type rather than cast it to a model.
        /// </summary>
        public List<object> componentes { get; set; } = [];
    }

    public class CampoCustomizado
    {
        public double idCampoCustomizado { get; set; }
        public double idVinculo { get; set; }
        public string valor { get; set; } = string.Empty;
        public string item { get; set; } = string.Empty;
    }

    public class Variacao
    {
        public string nome { get; set; } = string.Empty;
        public double ordem { get; set; }
        public ProdutoPai? produtoPai { get; set; }
    }

    public class ProdutoPai
    {
        public bool cloneInfo { get; set; } = false;
    }

    /// <summary>
    /// Implements IApiResponseDataItem, which the envelope's type constraint requires; without it
    /// ApiResponse&lt;ProdutoCompletoItemResponse&gt; would not compile.
    /// </summary>
    public class ProdutoCompletoItemResponse : IApiResponseDataItem
    {
        /// <summary>
        /// Ids and counts are double, which holds whole numbers up to 2 to the 53rd exactly, so an
        /// id such as 16000000000 round-trips without loss.
        /// </summary>
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
        public string codigo { get; set; } = string.Empty;
        public double preco { get; set; } = 0;
        public string tipo { get; set; } = string.Empty;
        public string situacao { get; set; } = string.Empty;
        public string formato { get; set; } = string.Empty;
        public string descricaoCurta { get; set; } = string.Empty;
        public string unidade { get; set; } = string.Empty;
        public double pesoLiquido { get; set; } = 0;
        public double pesoBruto { get; set; } = 0;
        public double volumes { get; set; } = 0;
        public double itensPorCaixa { get; set; } = 0;
        public string gtin { get; set; } = string.Empty;
        public string gtinEmbalagem { get; set; } = string.Empty;
        public string tipoProducao { get; set; } = string.Empty;
        public double condicao { get; set; } = 0;
        /// <summary>
        /// Has no initializer, so a missing key leaves it false.
        /// </summary>
        public bool freteGratis { get; set; }
        public string marca { get; set; } = string.Empty;
        public string descricaoComplementar { get; set; } = string.Empty;
        public string linkExterno { get; set; } = string.Empty;
        public string observacoes { get; set; } = string.Empty;
        public string descricaoEmbalagemDiscreta { get; set; } = string.Empty;
        public Categoria? categoria { get; set; }
        public Estoque? estoque { get; set; }
        public string actionEstoque { get; set; } = string.Empty;
        public Dimensoes? dimensoes { get; set; }
        public Tributacao? tributacao { get; set; }
        public Midia? midia { get; set; }
        /// <summary>
        /// Uses LinhaProduto, which has the same single id as Categoria but is a separate type, so a
        /// value of one cannot be assigned to the other.
        /// </summary>
        public LinhaProduto? linhaProduto { get; set; }
        public Estrutura? estrutura { get; set; }
        /// <summary>
        /// Both lists start empty; a response without these keys yields zero custom fields and zero
        /// variations instead of null.
        /// </summary>
        public List<CampoCustomizado> camposCustomizados { get; set; } = [];
        public List<Variacao> variacoes { get; set; } = [];
    }
}
