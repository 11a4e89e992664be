/*
 * Declares PIS/COFINS tax-rule operations per company: listing all or only active rules, fetching
 * one, and include, edit, delete and deactivate.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITributacaoPisCofinsAppService
    {
        IQueryable<TributacaoPisCofinsDTO> ListarTodas(int codigoEmpresa, string filtro = null);
        IQueryable<TributacaoPisCofins> ListarAtivos(int codigoEmpresa);
        TributacaoPisCofins Buscar(int codigoEmpresa, long codigoPisCofins);
        /// <summary>
        /// piscofins is dynamic, so its members are bound only at run time.
        /// </summary>
        TributacaoPisCofins Incluir(int codigoEmpresa, dynamic piscofins);
        TributacaoPisCofins Editar(int codigoEmpresa, dynamic piscofins);
        bool Excluir(long codigoPisCofins);
        TributacaoPisCofins Inativar(long idPis);
    }
}
