/*
 * Declares DefinicaoBoleto create and edit, each taking both the API.FormaPagamento and the
 * API.DefinicaoBoleto DTOs. It also declares listing DTOs per forma de pagamento code and a void
 * removal by id.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using MelbeTro.Domain.DTO;
using API = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDefinicaoBoletoAppService
    {
        DefinicaoBoleto Incluir(API.FormaPagamento formaPagamento, API.DefinicaoBoleto definicaoBoleto);
        DefinicaoBoleto Editar(API.FormaPagamento formaPagamento, API.DefinicaoBoleto definicaoBoleto);
        IEnumerable<DefinicaoBoletoDTO> Listar(long codigoFormaPagamento);
        void Excluir(long codigoDefinicaoBoleto);
    }
}
