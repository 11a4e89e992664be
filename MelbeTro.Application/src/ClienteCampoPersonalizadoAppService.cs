/*
 * Keeps a Cliente's custom field values in step with a list sent through the API. Salvar opens a
 * unit of work and builds a second instance of this service on the unit of work's context. For
 * each item it chooses insert, update or delete by whether the item carries an id and a non-empty
 * value. Incluir, Editar and Excluir each wrap one repository call plus Salvar on _contexto, so
 * every change from one Salvar call shares one context until Commit or Rollback. Listar reads
 * through a separate context.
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
using ClienteCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.ClienteCampoPersonalizado;

namespace MelbeTro.Application
{
    public class ClienteCampoPersonalizadoAppService : IClienteCampoPersonalizadoAppService
    {
        /// <summary>
        /// Context used by Incluir, Editar and Excluir; when the instance is built inside Salvar,
        /// this is the unit of work's context.
        /// </summary>
        MelbeTroContext _contexto;
        public ClienteCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // Without an argument the service opens its own MelbeTroContext.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<ClienteCampoPersonalizado> Listar(long codigoCliente)
        {
            // Filters by cli_id on a fresh context, not _contexto, and hands the repository's
            // IQueryable back to the caller.
            ClienteCampoPersonalizadoRepository _repositorio = new ClienteCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(c => c.cli_id == codigoCliente);
        }

        public List<ClienteCampoPersonalizadoAPI> Salvar(List<ClienteCampoPersonalizadoAPI> ListaClienteCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // Calling the private methods on this instance, rather than on this, is what
                    // routes every change through uow.contexto.
                    ClienteCampoPersonalizadoAppService appclientecampopersonalizado = new ClienteCampoPersonalizadoAppService(uow.contexto);
                    foreach (ClienteCampoPersonalizadoAPI objclientecampopersonalizado in ListaClienteCamposPersonalizados)
                    {
                        ClienteCampoPersonalizado clientecampopersonalizado = new ClienteCampoPersonalizado(objclientecampopersonalizado.cli_id, objclientecampopersonalizado.cap_id, objclientecampopersonalizado.ccp_valor);
                        // Example: ccp_id null with value "azul" inserts; ccp_id 7 with "azul"
                        // updates row 7; ccp_id 7 with "" deletes row 7; ccp_id null with "" or
                        // null matches no branch and is skipped.
                        if ((objclientecampopersonalizado.ccp_id == null) && (!String.IsNullOrEmpty(objclientecampopersonalizado.ccp_valor)))
                        {
                            appclientecampopersonalizado.Incluir(clientecampopersonalizado);
                        }
                        else if ((objclientecampopersonalizado.ccp_id != null) && (!String.IsNullOrEmpty(objclientecampopersonalizado.ccp_valor)))
                        {
                            clientecampopersonalizado.ccp_id = objclientecampopersonalizado.ccp_id.Value;
                            appclientecampopersonalizado.Editar(clientecampopersonalizado);
                        }
                        else if ((objclientecampopersonalizado.ccp_id != null) && (String.IsNullOrEmpty(objclientecampopersonalizado.ccp_valor)))
                        {
                            appclientecampopersonalizado.Excluir(objclientecampopersonalizado.ccp_id.Value);
                        }
                    }
                    // Reached only after every item succeeds; the input list is returned as
                    // passed, and nothing here writes new ids back into it.
                    uow.Commit();
                    return ListaClienteCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // Any exception from a branch or from Commit lands here, so the unit of work
                    // is rolled back before the exception propagates.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(ClienteCampoPersonalizado clienteCampoPersonalizado)
        {
            try
            {
                ClienteCampoPersonalizadoRepository _repositorio = new ClienteCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(clienteCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(ClienteCampoPersonalizado clienteCampoPersonalizado)
        {
            try
            {
                ClienteCampoPersonalizadoRepository _repositorio = new ClienteCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(clienteCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long ClienteCampoPersonalizadoId)
        {
            try
            {
                ClienteCampoPersonalizadoRepository _repositorio = new ClienteCampoPersonalizadoRepository(_contexto);
                // The row is loaded by id first because Deletar takes an entity, not a key.
                ClienteCampoPersonalizado entidade = _repositorio.BuscarPorId(ClienteCampoPersonalizadoId);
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
