/*
 * Declares carrier operations scoped by company. It covers filtered and paged listings returned as
 * IQueryable, lookups by CPF/CNPJ or id, and include, edit, deactivate and delete, plus a record
 * count.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITransportadorAppService
    {
        IQueryable<TransportadorDTO> ListarTransportador(int codigoEmpresa, string ordem = null, int? pagina = null, int? nroRegistros = null );
        /// <summary>
        /// Every filter, sort and paging argument is optional; this listing takes the company as
        /// long emp_id, while ListarTransportador takes an int.
        /// </summary>
        IQueryable<TransportadorDTO> ListarTodos(long emp_id, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? transportadorAtivo = null );
        Transportador Incluir(int codigoEmpresa, global::MelbeTro.Domain.DTO.API.Transportador transportador);
        Transportador Editar(int codigoEmpresa, global::MelbeTro.Domain.DTO.API.Transportador transportador);
        TransportadorDTO ListaTransportadorPorCpfCnpj(int codigoEmpresa, string cpfCnpj);
        TransportadorDTO ListaTransportadorCodigo(long emp_id, long trn_id);
        Transportador Inativar(long codigoTransportador);
        bool Excluir(long codigoTransportador);
        /// <summary>
        /// Takes the filter arguments of ListarTodos without sort, paging or the active flag.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false);
    }
}
