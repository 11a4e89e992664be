/*
 * Declares company-scoped debit/credit operation management: DTO listing with an optional text
 * filter, create and edit from dynamic payloads, and deletion by the operation code alone.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOperacaoDebitoCreditoAppService
    {
        IQueryable<OperacaoDebitoCreditoDTO> Listar(int codigoEmpresa, string filtro = null);
        OperacaoDebitoCredito Incluir(int codigoEmpresa, dynamic operacao);
        OperacaoDebitoCredito Editar(int codigoEmpresa, dynamic operacao);
        void Excluir(int codigoOperacao);
    }
}
