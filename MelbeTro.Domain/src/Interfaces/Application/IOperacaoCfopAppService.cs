/*
 * Declares listing, lookup by operation id, and create and edit from dynamic payloads for
 * OperacaoCfop entities, plus deletion keyed by a company code and a management-account code.
 */
using System.Linq;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOperacaoCfopAppService
    {
        IQueryable<OperacaoCfop> ListarOperacaoCfop();
        OperacaoCfop Buscar(long idOperacao);
        OperacaoCfop Incluir(dynamic OperacaoCfop);
        OperacaoCfop Editar(dynamic OperacaoCfop);
        void Excluir(int codigoEmpresa, long codigoContaGerencial);
    }
}
