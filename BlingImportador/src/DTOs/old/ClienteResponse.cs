/*
 * Holds a customer's identity, address and contact details for the older order format, with every
 * field stored as a string. The constructor sets all of them to empty, so a customer built without
 * data reads as blank text rather than null.
 */
using System.Text.Json.Serialization;

namespace BlingImportador.DTOs.old;

public record ClienteResponse
{

	public string Id { get; set; }
	public string Nome { get; set; }
	public string Cnpj { get; set; }
	public string Ie { get; set; }
	public string Rg { get; set; }
	public string Endereco { get; set; }
	public string Numero { get; set; }
	public string Complemento { get; set; }
	public string Cidade { get; set; }
	public string Bairro { get; set; }
	/// <summary>
	/// Kept as text, so any leading zeros or punctuation in the value stay exactly as given.
	/// </summary>
	public string Cep { get; set; }
	public string Uf { get; set; }
	public string Email { get; set; }
	public string Celular { get; set; }
	public string Fone { get; set; }
		public ClienteResponse()
	{
		Id = string.Empty;
		Nome = string.Empty;
		Cnpj = string.Empty;
		Ie = string.Empty;
		Rg = string.Empty;
		Endereco = string.Empty;
		Numero = string.Empty;
		Complemento = string.Empty;
		Cidade = string.Empty;
		Bairro = string.Empty;
		Cep = string.Empty;
		Uf = string.Empty;
		Email = string.Empty;
		Celular = string.Empty;
		Fone = string.Empty;
	}
}
