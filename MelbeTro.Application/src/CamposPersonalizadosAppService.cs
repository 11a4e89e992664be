/*
 * Saves and lists configurable custom fields for a company. Salvar takes a batch of API items and
 * applies each one as an insert, update or delete, chosen by its status code. All of these writes
 * go through one UnitOfWork, which is committed once at the end or rolled back on the first
 * exception. The private Incluir/Editar/Excluir helpers run on whatever context the service was
 * built with. Salvar builds a service on the unit of work's context so the whole batch shares it.
 * ListarTodos builds one of four paged queries, depending on whether a text filter and an entity
 * type were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application
{
    public class CamposPersonalizadosAppService : ICamposPersonalizadosAppService
    {
        /// <summary>
        /// Context handed to every repository this instance creates. Salvar swaps in the unit of
        /// work's context by building a second instance around it.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// With no context argument a fresh MelbeTroContext is created, so the service can be built
        /// standalone.
        /// </summary>
        public CamposPersonalizadosAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Returns the same list it received; the only change is a status forced to 1 for items
        /// without cap_id. Statuses other than 1, 2 or 3 are skipped without error.
        /// </summary>
        public List<MelbeTro.Domain.DTO.API.CamposPersonalizados> Salvar(List<MelbeTro.Domain.DTO.API.CamposPersonalizados> ListaCamposPersonalizados)
        {
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    foreach (var camposPersonalizados in ListaCamposPersonalizados)
                    {
                        // Any item with no cap_id is treated as a new record. For example, cap_id
                        // null with status 2 becomes status 1. This means cases 2 and 3 below only
                        // ever see items whose cap_id has a value.
                        if (camposPersonalizados.cap_id == null && camposPersonalizados.status != 1) { camposPersonalizados.status = 1; }

                        var CampoPersonalizado = new Domain.Entities.CamposPersonalizados(camposPersonalizados.emp_id, camposPersonalizados.cap_tipoentidade, camposPersonalizados.cap_ordem, camposPersonalizados.cap_nomeelemento,
                                                                                        camposPersonalizados.cap_linha, camposPersonalizados.cap_coluna, camposPersonalizados.cap_label, camposPersonalizados.cap_placeholder, camposPersonalizados.cap_mensagemobrigatorio,
                                                                                        camposPersonalizados.cap_tipoelemento, camposPersonalizados.cap_obrigatorio, camposPersonalizados.cap_options);
                        // A separate service bound to unitOfWork.contexto makes
                        // Incluir/Editar/Excluir write through the shared unit of work instead of
                        // this instance's own context.
                        var CampoPersonalizadoAppService = new CamposPersonalizadosAppService(unitOfWork.contexto);
                        switch (camposPersonalizados.status)
                        {
                            case 1:
                                CampoPersonalizadoAppService.Incluir(CampoPersonalizado);
                                break;
                            case 2:
                                // The entity constructor takes no id, so the existing key is
                                // copied in before the update.
                                CampoPersonalizado.cap_id = camposPersonalizados.cap_id.Value;
                                CampoPersonalizadoAppService.Editar(CampoPersonalizado);
                                break;
                            case 3:
                                // Deletion loads the row by id and removes it; the entity built
                                // above is not used on this path.
                                CampoPersonalizadoAppService.Excluir(camposPersonalizados.cap_id.Value);
                                break;
                            default:
                                continue;
                        }
                    }
                    // Each helper already called the repository's Salvar; this single Commit
                    // finalises the whole batch together.
                    unitOfWork.Commit();
                    return ListaCamposPersonalizados;
                }
                catch (System.Exception e)
                {
                    // Any failure on any item rolls back the entire batch, including items
                    // processed before it, and the exception is rethrown to the caller.
                    unitOfWork.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(Domain.Entities.CamposPersonalizados camposPersonalizados)
        {
            try
            {
                var CampoPersonalizadoRepository = new CamposPersonalizadosRepository(_contexto);
                CampoPersonalizadoRepository.Inserir(camposPersonalizados);
                CampoPersonalizadoRepository.Salvar();
                return true;
            }
            catch (Exception e) { throw e; }
        }

        private bool Editar(Domain.Entities.CamposPersonalizados camposPersonalizados)
        {
            try
            {
                var CampoPersonalizadoRepository = new CamposPersonalizadosRepository(_contexto);
                CampoPersonalizadoRepository.Editar(camposPersonalizados);
                CampoPersonalizadoRepository.Salvar();
                return true;
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Deletes by loading the row first, because the repository's Deletar takes an entity, not
        /// an id.
        /// </summary>
        private bool Excluir(long camposPersonalizadosId)
        {
            try
            {
                var CampoPersonalizadoRepository = new CamposPersonalizadosRepository(_contexto);
                var oCampoPersonalizado = CampoPersonalizadoRepository.BuscarPorId(camposPersonalizadosId);
                CampoPersonalizadoRepository.Deletar(oCampoPersonalizado);
                CampoPersonalizadoRepository.Salvar();
                return true;
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Always restricted to empresaId. Paging and ordering are passed straight through
        /// (defaults: page 1, 10 rows).
        /// </summary>
        public Domain.ValueObjects.RetornoHttp<Domain.Entities.CamposPersonalizados> ListarTodos(int empresaId, int? entidade, string filtro = null, int pagina = 1, int nroRegistros = 10, string ordem = null)
        {
            var CamposPersonalizadosRepository = new CamposPersonalizadosRepository(_contexto);
            // A null int? prints as an empty string, so this test really asks whether entidade has
            // a value.
            if (!string.IsNullOrEmpty(filtro) && !string.IsNullOrEmpty(entidade.ToString()))
            {
                // The filter is a case-insensitive substring match on name, label or element type.
                // Example: filtro "Nome", entidade 3 keeps company rows with cap_tipoentidade 3
                // whose cap_label lowercased contains "nome".
                return CamposPersonalizadosRepository.ConsultarPaginacao(c => c.emp_id == empresaId && c.cap_tipoentidade == entidade &&
                                                                        (c.cap_nomeelemento.ToLower().Contains(filtro.ToLower()) ||
                                                                        c.cap_label.ToLower().Contains(filtro.ToLower()) ||
                                                                        c.cap_tipoelemento.ToLower().Contains(filtro.ToLower())), pagina, nroRegistros, ordem);
            }
            else if (!string.IsNullOrEmpty(filtro) && string.IsNullOrEmpty(entidade.ToString()))
            {
                // A filter without an entity type searches every entity type of the company.
                return CamposPersonalizadosRepository.ConsultarPaginacao(c => c.emp_id == empresaId &&
                                                                        (c.cap_nomeelemento.ToLower().Contains(filtro.ToLower()) ||
                                                                        c.cap_label.ToLower().Contains(filtro.ToLower()) ||
                                                                        c.cap_tipoelemento.ToLower().Contains(filtro.ToLower())), pagina, nroRegistros, ordem);
            }
            else if (string.IsNullOrEmpty(filtro) && !string.IsNullOrEmpty(entidade.ToString()))
            {
                // An entity type without a filter returns all of that company's fields for the
                // type; with neither, the next branch returns all of the company's fields.
                return CamposPersonalizadosRepository.ConsultarPaginacao(c => c.emp_id == empresaId && c.cap_tipoentidade == entidade, pagina, nroRegistros, ordem);
            }
            else
                return CamposPersonalizadosRepository.ConsultarPaginacao(c => c.emp_id == empresaId, pagina, nroRegistros, ordem);
        }
    }
}
