/*
 * Turns one full API contact record into a Cliente. Top-level fields are copied as they are, and
 * each address field is read from the general address block.
 */
using BlingImportador.DTOs.Cliente;
using BlingImportador.Models;

namespace BlingImportador.Mappers
{
    public class DtoClienteConverter : IDTOToModelConverter<ClienteCompletoItemResponse, Cliente>
    {
        public Cliente Convert(ClienteCompletoItemResponse cliente)
        {
            // Each address field falls back to an empty string when endereco or geral is missing,
            // which keeps the model's non-null defaults. Nome, email, phones, document and
            // situacao are copied without a fallback.
            return new Cliente
            {
                ID = cliente.id,
                Nome = cliente.nome,
                Email = cliente.email,
                Telefone = cliente.telefone,
                Celular = cliente.celular,
                Endereco = cliente.endereco?.geral?.endereco ?? string.Empty,
                Bairro = cliente.endereco?.geral?.bairro ?? string.Empty,
                Numero = cliente.endereco?.geral?.numero ?? string.Empty,
                Cidade = cliente.endereco?.geral?.municipio ?? string.Empty,
                Estado = cliente.endereco?.geral?.uf ?? string.Empty,
                Cnpj = cliente.numeroDocumento,
                Situacao = cliente.situacao,
                CEP = cliente.endereco?.geral?.cep ?? string.Empty,
            };
        }
    }
}
