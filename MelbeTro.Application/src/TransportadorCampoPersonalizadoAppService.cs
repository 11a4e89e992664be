/*
 * Brings a Transportador's custom field values in line with a list posted through the API. Salvar
 * opens a unit of work and makes a second instance of this service that writes through
 * uow.contexto. It converts each item into an entity and inserts, edits or deletes it based on
 * tcp_id and tcp_valor. The private helpers each do one repository operation and Salvar on
 * _contexto. The batch then commits as a whole, or rolls back when anything throws. Listar filters
 * by trn_id on its own context.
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
using TransportadorCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.TransportadorCampoPersonalizado;

namespace MelbeTro.Application
{
    public class TransportadorCampoPersonalizadoAppService : ITransportadorCampoPersonalizadoAppService
    {
        /// <summary>
        /// Context behind every write made by Incluir, Editar and Excluir; inside Salvar it is
        /// uow.contexto.
        /// </summary>
        MelbeTroContext _contexto;
        public TransportadorCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // If the caller passes no context, the instance creates its own MelbeTroContext.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<TransportadorCampoPersonalizado> Listar(long codigoTransportador)
        {
            // Builds its query on a brand-new context rather than _contexto and returns the
            // repository's IQueryable filtered by trn_id.
            TransportadorCampoPersonalizadoRepository _repositorio = new TransportadorCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(t => t.trn_id == codigoTransportador);
        }

        public List<TransportadorCampoPersonalizadoAPI> Salvar(List<TransportadorCampoPersonalizadoAPI> ListaTransportadorCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // Writes go through this instance, not this, so that they share the unit of
                    // work's context.
                    TransportadorCampoPersonalizadoAppService apptransportadorcampopersonalizado = new TransportadorCampoPersonalizadoAppService(uow.contexto);
                    foreach (TransportadorCampoPersonalizadoAPI objtransportadorcampopersonalizado in ListaTransportadorCamposPersonalizados)
                    {
                        TransportadorCampoPersonalizado transportadorcampopersonalizado = new TransportadorCampoPersonalizado(objtransportadorcampopersonalizado.trn_id, objtransportadorcampopersonalizado.cap_id, objtransportadorcampopersonalizado.tcp_valor);
                        // Example: tcp_id null with "B" inserts; tcp_id 9 with "B" updates row 9;
                        // tcp_id 9 with "" deletes row 9; tcp_id null with "" or null matches
                        // nothing and is passed over.
                        if ((objtransportadorcampopersonalizado.tcp_id == null) && (!String.IsNullOrEmpty(objtransportadorcampopersonalizado.tcp_valor)))
                        {
                            apptransportadorcampopersonalizado.Incluir(transportadorcampopersonalizado);
                        }
                        else if ((objtransportadorcampopersonalizado.tcp_id != null) && (!String.IsNullOrEmpty(objtransportadorcampopersonalizado.tcp_valor)))
                        {
                            // Because the constructor does not set the key, it is assigned here so
                            // that Editar targets the stored row.
                            transportadorcampopersonalizado.tcp_id = objtransportadorcampopersonalizado.tcp_id.Value;
                            apptransportadorcampopersonalizado.Editar(transportadorcampopersonalizado);
                        }
                        else if ((objtransportadorcampopersonalizado.tcp_id != null) && (String.IsNullOrEmpty(objtransportadorcampopersonalizado.tcp_valor)))
                        {
                            apptransportadorcampopersonalizado.Excluir(objtransportadorcampopersonalizado.tcp_id.Value);
                        }
                    }
                    // Only reached when the entire list was processed without an exception; the
                    // list is returned exactly as received.
                    uow.Commit();
                    return ListaTransportadorCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // A failure from any helper or from Commit triggers Rollback, and the
                    // exception is then thrown again.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(TransportadorCampoPersonalizado transportadorCampoPersonalizado)
        {
            try
            {
                TransportadorCampoPersonalizadoRepository _repositorio = new TransportadorCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(transportadorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(TransportadorCampoPersonalizado transportadorCampoPersonalizado)
        {
            try
            {
                TransportadorCampoPersonalizadoRepository _repositorio = new TransportadorCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(transportadorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long TransportadorCampoPersonalizadoId)
        {
            try
            {
                TransportadorCampoPersonalizadoRepository _repositorio = new TransportadorCampoPersonalizadoRepository(_contexto);
                // The record is read by id before deletion because Deletar takes the entity
                // object.
                TransportadorCampoPersonalizado entidade = _repositorio.BuscarPorId(TransportadorCampoPersonalizadoId);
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
