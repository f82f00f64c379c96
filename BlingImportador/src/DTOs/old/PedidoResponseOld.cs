/*
 * Holds one order from the older response format, keeping every amount, date and status as text,
 * so callers must parse values such as ValorFrete or Data themselves. The constructor gives each
 * text field an empty string and each list an empty list. Cliente, Nota and Transporte get no
 * default, so they stay null until something assigns them.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BlingImportador.DTOs.old;

public record PedidoResponseOld
{
	public string Desconto { get; set; }
	public string Observacoes { get; set; }
	public string ObservacaoInterna { get; set; }
	public string Data { get; set; }
	public string Numero { get; set; }
	public string NumeroPedidoLoja { get; set; }
	public string Vendedor { get; set; }
	public string ValorFrete { get; set; }
	public string TotalProdutos { get; set; }
	public string Situacao { get; set; }
	public string Loja { get; set; }
	public string DataPrevista { get; set; }
	public string TipoIntegracao { get; set; }
	/// <summary>
	/// Not set by the constructor, so this stays null on a freshly built order, unlike the text
	/// fields.
	/// </summary>
	public ClienteResponse Cliente { get; set; }
	public List<PedidoItem> Itens { get; set; }
	public List<ParcelaResponse> Parcelas { get; set; }
	public PedidoResponseNota Nota { get; set; }
	public Transporte Transporte { get; set; }
	public PedidoResponseOld()
	{
		Desconto = string.Empty;
		Observacoes = string.Empty;
		ObservacaoInterna = string.Empty;
		Data = string.Empty;
		Numero = string.Empty;
		NumeroPedidoLoja = string.Empty;
		Vendedor = string.Empty;
		ValorFrete = string.Empty;
		TotalProdutos = string.Empty;
		Situacao = string.Empty;
		Loja = string.Empty;
		DataPrevista = string.Empty;
		TipoIntegracao = string.Empty;
		// Starting with empty lists lets callers loop over items or installments without a null
		// check when none were supplied.
		Itens = new List<PedidoItem>();
		Parcelas = new List<ParcelaResponse>();
	}
}
