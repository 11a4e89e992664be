/*
 * Applies a list of Fornecedor custom field values from the API to the database inside one unit of
 * work. Salvar creates a second service instance bound to uow.contexto and walks the list. Each
 * item is turned into an entity and inserted, updated or deleted depending on fcp_id and
 * fcp_valor. The private helpers each perform one repository operation followed by Salvar on
 * _contexto. The outcome is committed after the loop or rolled back on any exception. Listar
 * queries by for_id on its own context.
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
using FornecedorCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.FornecedorCampoPersonalizado;

namespace MelbeTro.Application
{
    public class FornecedorCampoPersonalizadoAppService : IFornecedorCampoPersonalizadoAppService
    {
        /// <summary>
        /// Shared by Incluir, Editar and Excluir; inside Salvar it holds the unit of work's
        /// context.
        /// </summary>
        MelbeTroContext _contexto;
        public FornecedorCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // A null argument makes the service create and keep its own MelbeTroContext.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<FornecedorCampoPersonalizado> Listar(long codigoFornecedor)
        {
            // Uses a new context rather than _contexto and returns the repository's IQueryable
            // filtered by for_id.
            FornecedorCampoPersonalizadoRepository _repositorio = new FornecedorCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(f => f.for_id == codigoFornecedor);
        }

        public List<FornecedorCampoPersonalizadoAPI> Salvar(List<FornecedorCampoPersonalizadoAPI> ListaFornecedorCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // This instance exists so that the helper calls below run on uow.contexto
                    // instead of the outer instance's context.
                    FornecedorCampoPersonalizadoAppService appfornecedorcampopersonalizado = new FornecedorCampoPersonalizadoAppService(uow.contexto);
                    foreach (FornecedorCampoPersonalizadoAPI objfornecedorcampopersonalizado in ListaFornecedorCamposPersonalizados)
                    {
                        FornecedorCampoPersonalizado fornecedorcampopersonalizado = new FornecedorCampoPersonalizado(objfornecedorcampopersonalizado.for_id, objfornecedorcampopersonalizado.cap_id, objfornecedorcampopersonalizado.fcp_valor);
                        // Example: fcp_id null and fcp_valor "10" inserts; fcp_id 3 and "10"
                        // updates row 3; fcp_id 3 and "" deletes row 3; fcp_id null with an empty
                        // or null value does nothing.
                        if ((objfornecedorcampopersonalizado.fcp_id == null) && (!String.IsNullOrEmpty(objfornecedorcampopersonalizado.fcp_valor)))
                        {
                            appfornecedorcampopersonalizado.Incluir(fornecedorcampopersonalizado);
                        }
                        else if ((objfornecedorcampopersonalizado.fcp_id != null) && (!String.IsNullOrEmpty(objfornecedorcampopersonalizado.fcp_valor)))
                        {
                            // The entity constructor takes no id, so the existing key is copied in
                            // before Editar.
                            fornecedorcampopersonalizado.fcp_id = objfornecedorcampopersonalizado.fcp_id.Value;
                            appfornecedorcampopersonalizado.Editar(fornecedorcampopersonalizado);
                        }
                        else if ((objfornecedorcampopersonalizado.fcp_id != null) && (String.IsNullOrEmpty(objfornecedorcampopersonalizado.fcp_valor)))
                        {
                            appfornecedorcampopersonalizado.Excluir(objfornecedorcampopersonalizado.fcp_id.Value);
                        }
                    }
                    // Commit runs only once the whole list has been processed; the same list
                    // object is returned unchanged.
                    uow.Commit();
                    return ListaFornecedorCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // Any exception in the loop or in Commit rolls the unit of work back and is
                    // then rethrown to the caller.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(FornecedorCampoPersonalizado fornecedorCampoPersonalizado)
        {
            try
            {
                FornecedorCampoPersonalizadoRepository _repositorio = new FornecedorCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(fornecedorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(FornecedorCampoPersonalizado fornecedorCampoPersonalizado)
        {
            try
            {
                FornecedorCampoPersonalizadoRepository _repositorio = new FornecedorCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(fornecedorCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long FornecedorCampoPersonalizadoId)
        {
            try
            {
                FornecedorCampoPersonalizadoRepository _repositorio = new FornecedorCampoPersonalizadoRepository(_contexto);
                // Deletion needs the loaded entity, so the row is fetched by fcp_id before
                // Deletar.
                FornecedorCampoPersonalizado entidade = _repositorio.BuscarPorId(FornecedorCampoPersonalizadoId);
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
