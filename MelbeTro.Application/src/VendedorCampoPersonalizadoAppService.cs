/*
 * Updates the custom field values of a Vendedor from an API list, inside a single unit of work.
 * Salvar uses a second instance of the service tied to uow.contexto. Each item is mapped to an
 * entity and then inserted, updated or deleted depending on vcp_id and vcp_valor. Incluir, Editar
 * and Excluir each make one repository change followed by Salvar on the shared _contexto. After
 * the loop the unit of work commits, and on any exception it rolls back. Listar filters by ven_id
 * on a separate context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using VendedorCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.VendedorCampoPersonalizado;

namespace MelbeTro.Application
{
    public class VendedorCampoPersonalizadoAppService : IVendedorCampoPersonalizadoAppService
    {
        /// <summary>
        /// Context used by the three private write helpers; set to the unit of work's context when
        /// Salvar builds the instance.
        /// </summary>
        MelbeTroContext _contexto;
        public VendedorCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // A missing context argument makes the service create and own a new MelbeTroContext.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<VendedorCampoPersonalizado> Listar(long codigoVendedor)
        {
            // Uses its own new context instead of _contexto and returns the repository's
            // IQueryable filtered by ven_id.
            VendedorCampoPersonalizadoRepository _repositorio = new VendedorCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(v => v.ven_id == codigoVendedor);
        }

        public List<VendedorCampoPersonalizadoAPI> Salvar(List<VendedorCampoPersonalizadoAPI> ListaVendedorCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // Calling the helpers through this instance keeps every write on uow.contexto.
                    VendedorCampoPersonalizadoAppService appvendedorcampopersonalizado = new VendedorCampoPersonalizadoAppService(uow.contexto);
                    foreach (VendedorCampoPersonalizadoAPI objvendedorcampopersonalizado in ListaVendedorCamposPersonalizados)
                    {
                        VendedorCampoPersonalizado vendedorcampopersonalizado = new VendedorCampoPersonalizado(objvendedorcampopersonalizado.ven_id, objvendedorcampopersonalizado.cap_id, objvendedorcampopersonalizado.vcp_valor);
                        // Example: vcp_id null and "Y" inserts; vcp_id 2 and "Y" updates row 2;
                        // vcp_id 2 and "" deletes row 2; vcp_id null with "" or null leaves the
                        // database untouched.
                        if ((objvendedorcampopersonalizado.vcp_id == null) && (!String.IsNullOrEmpty(objvendedorcampopersonalizado.vcp_valor)))
                        {
                            appvendedorcampopersonalizado.Incluir(vendedorcampopersonalizado);
                        }
                        else if ((objvendedorcampopersonalizado.vcp_id != null) && (!String.IsNullOrEmpty(objvendedorcampopersonalizado.vcp_valor)))
                        {
                            // The existing key is copied in because the entity constructor takes
                            // only ven_id, cap_id and the value.
                            vendedorcampopersonalizado.vcp_id = objvendedorcampopersonalizado.vcp_id.Value;
                            appvendedorcampopersonalizado.Editar(vendedorcampopersonalizado);
                        }
                        else if ((objvendedorcampopersonalizado.vcp_id != null) && (String.IsNullOrEmpty(objvendedorcampopersonalizado.vcp_valor)))
                        {
                            appvendedorcampopersonalizado.Excluir(objvendedorcampopersonalizado.vcp_id.Value);
                        }
                    }
                    // Runs after every item has been handled; the caller gets back the same list,
                    // with no ids added.
                    uow.Commit();
                    return ListaVendedorCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // An exception from the loop or from Commit rolls back the unit of work before
                    // being rethrown.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(VendedorCampoPersonalizado vendedorCampoPersonalizado)
        {
            try
            {
                VendedorCampoPersonalizadoRepository _repositorio = new VendedorCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(vendedorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(VendedorCampoPersonalizado vendedorCampoPersonalizado)
        {
            try
            {
                VendedorCampoPersonalizadoRepository _repositorio = new VendedorCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(vendedorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long VendedorCampoPersonalizadoId)
        {
            try
            {
                VendedorCampoPersonalizadoRepository _repositorio = new VendedorCampoPersonalizadoRepository(_contexto);
                // Deletion needs an entity, so the row is first loaded by vcp_id.
                VendedorCampoPersonalizado entidade = _repositorio.BuscarPorId(VendedorCampoPersonalizadoId);
                _repositorio.Deletar(entidade);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
