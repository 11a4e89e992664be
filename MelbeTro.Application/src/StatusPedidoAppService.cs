/*
 * Handles one company's order statuses: creating, editing, switching active state, deleting,
 * listing and downloading them for sync. Input arrives as dynamic objects. Their stp_ fields are
 * cast where they are used, so a missing or wrongly typed field fails at run time. Each method
 * builds its own MelbeTroContext and StatusPedidoRepository, so calls share no state, and changes
 * are saved only through Commit. Edits look records up through BuscarDaEmpresa, which returns null
 * for a record owned by another company.
 */
using System;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Data;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class StatusPedidoAppService : EntidadeDownloadAppService, IStatusPedidoAppService
    {
        /// <summary>
        /// The somenteAtivar flag picks one of two paths. The light path changes only the active
        /// flag and, if given, the previous status. The full path rewrites every editable field.
        /// Both paths finish with Editar and then Commit, and return the same entity.
        /// </summary>
        public StatusPedido Editar(int codigoEmpresa, dynamic statusPedido)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            StatusPedido status = BuscarDaEmpresa(_statusPedidoRepository, codigoEmpresa, (long)statusPedido.stp_id);

            if ((bool)statusPedido.somenteAtivar)
            {
                status.SetStp_StatusAtivoInativo((bool)statusPedido.stp_ativo);
                
                // On this path, an empty string leaves the previous status as it was, and so does
                // null.
                if (!String.IsNullOrEmpty((string)statusPedido.stp_statusanterior))
                {
                    status.SetStp_StatusAnteriorId((long)statusPedido.stp_statusanterior);
                }
                
                _statusPedidoRepository.Editar(status);
                _statusPedidoRepository.Commit();
            }
            else 
            {
                // The company id is taken from the caller's argument, never from the payload.
                status.SetStp_EmpresaId(codigoEmpresa);

                // On the full path only null skips the previous status; any other value is cast to
                // long.
                if ((string)statusPedido.stp_statusanterior != null)
                {
                    status.SetStp_StatusAnteriorId((long)statusPedido.stp_statusanterior);
                }
                status.SetStp_DescricaoStatus((string)statusPedido.stp_descricao);
                status.SetStp_StatusAtivoInativo((bool)statusPedido.stp_ativo);
                status.SetStp_CorStatus((string)statusPedido.stp_corstatus);
                status.SetStp_StatusPermiteEmissaoNfe((bool)statusPedido.stp_permiteemissaonf);
                status.SetStp_StatusPermiteEditarPedido((bool)statusPedido.stp_permiteeditarpedido);
                status.SetStp_StatusPedidoConcluido((bool)statusPedido.stp_pedidoconcluido);
                status.SetStp_StatusPedidoCancelado((bool)statusPedido.stp_pedidocancelado);
            
                _statusPedidoRepository.Editar(status);
                _statusPedidoRepository.Commit();
            }

            return status;
        }

        /// <summary>
        /// Looks the record up by id alone, with no company filter, and returns true once Commit
        /// returns.
        /// </summary>
        public bool Excluir(long codigoStatusPedido)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            var _statusPedido = _statusPedidoRepository.BuscarPorId(codigoStatusPedido);

            _statusPedidoRepository.Deletar(_statusPedido);

            _statusPedidoRepository.Commit();

            return true;
        }

        public StatusPedido Incluir(int codigoEmpresa, dynamic statusPedido)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            // The nullable cast lets a status with no predecessor be created with a null previous
            // status.
            long? statusAnterior = (long?)statusPedido.stp_statusanterior;

            var _statusPedido = new StatusPedido(codigoEmpresa, statusAnterior, (string)statusPedido.stp_descricao, (bool)statusPedido.stp_ativo,
               (string)statusPedido.stp_corstatus, (bool)statusPedido.stp_permiteemissaonf, (bool)statusPedido.stp_permiteeditarpedido,
               (bool)statusPedido.stp_pedidoconcluido, (bool)statusPedido.stp_pedidocancelado);

            // The returned object is the instance passed to Inserir, after Commit has run.
            _statusPedidoRepository.Inserir(_statusPedido);
            _statusPedidoRepository.Commit();

            return _statusPedido;
        }

        /// <summary>
        /// With a filter, a status matches when its lowercased description contains the lowercased
        /// filter, or when its id equals the number TextoHelper.RetornaNumeros gives for the
        /// filter. Both paths sort by stp_statusanterior. The query is deferred and runs when the
        /// caller enumerates it.
        /// </summary>
        public IQueryable<StatusPedido> Listar(int codigoEmpresa, string filtro = null)
        {    
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            if (!String.IsNullOrEmpty(filtro))
            {
                int codigoStatus = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));

                return _statusPedidoRepository.Consultar(s => s.emp_id == codigoEmpresa && (s.stp_descricao.ToLower().Contains(filtro.ToLower()) || s.stp_id == codigoStatus)).OrderBy(s => s.stp_statusanterior);
            }

            return _statusPedidoRepository.Consultar(s => s.emp_id == codigoEmpresa).OrderBy(s => s.stp_statusanterior);
        }

        public IQueryable<StatusPedido> ListarInativos(int codigoEmpresa)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            // Selects by stp_ativo == false; ListarAtivos below is the same query with true.
            return _statusPedidoRepository.Consultar(s => s.emp_id == codigoEmpresa && s.stp_ativo == false);
        }

        public IQueryable<StatusPedido> ListarAtivos(int codigoEmpresa)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            return _statusPedidoRepository.Consultar(s => s.emp_id == codigoEmpresa && s.stp_ativo == true);
        }

        public StatusPedido ListarPorCodigo(long codigoStatus)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            return _statusPedidoRepository.BuscarPorId(codigoStatus);
        }

        /// <summary>
        /// Without dataSincro, every status of the company is returned. With it, only records whose
        /// data_sincro is strictly later are returned, which gives an incremental download.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            if (!dataSincro.HasValue)
            {
                retorno.dados = _statusPedidoRepository.Consultar(f => f.emp_id == codigoEmpresa);
            }
            else
            {
                retorno.dados = _statusPedidoRepository.Consultar(f => f.emp_id == codigoEmpresa && f.data_sincro > dataSincro);
            }

            // total is always set to 1, however many records are returned.
            retorno.total = 1;

            return retorno;
        }

        /// <summary>
        /// Expects a sequence of items, each with stp_id and stp_statusanterior. Each item is
        /// committed on its own, inside the loop. Returns the last status processed, or null when
        /// the sequence is empty.
        /// </summary>
        public StatusPedido EditarStatusAnterior(int codigoEmpresa, dynamic statusPedido)
        {
            var _context = new MelbeTroContext();
            var _statusPedidoRepository = new StatusPedidoRepository(_context);

            StatusPedido status = null;
            foreach (var item in statusPedido)
            {
                status = BuscarDaEmpresa(_statusPedidoRepository, codigoEmpresa, (long)item.stp_id);

                status.SetStp_StatusAnteriorId((long?)item.stp_statusanterior);

                _statusPedidoRepository.Commit();
            }
            return status;
        }

        /// <summary>
        /// Returns null both when no record has the id and when the record belongs to another
        /// company. Example: id 7 owned by company 2, asked for with company 3, gives null.
        /// </summary>
        private static StatusPedido BuscarDaEmpresa(StatusPedidoRepository repositorio, int codigoEmpresa, long codigoStatus)
        {
            StatusPedido status = repositorio.BuscarPorId(codigoStatus);

            if (status != null && status.emp_id != codigoEmpresa)
            {
                return null;
            }

            return status;
        }
    }
}
