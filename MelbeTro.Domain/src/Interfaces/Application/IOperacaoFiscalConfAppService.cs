/*
 * Declares listing, lookup by id, and create and edit from dynamic payloads for OperacaoFiscalConf
 * entities. No deletion is declared on this contract.
 */
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOperacaoFiscalConfAppService
    {
        IQueryable<OperacaoFiscalConf> ListarOperacaoFiscalConf();
        OperacaoFiscalConf Buscar(long idOperacaoFiscal);
        OperacaoFiscalConf Incluir(dynamic OperacaoFiscalConf);
        OperacaoFiscalConf Editar(dynamic OperacaoFiscalConf);
    }
}
