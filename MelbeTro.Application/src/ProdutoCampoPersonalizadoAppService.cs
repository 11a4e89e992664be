/*
 * Writes a Produto's custom field values received from the API, all within one unit of work.
 * Salvar builds a helper instance on uow.contexto and maps each list item to an entity. The item
 * is then inserted, updated or removed based on pcp_id and pcp_valor. Each private helper performs
 * a single repository change plus Salvar on the shared _contexto. Commit follows the loop, and
 * Rollback runs on any exception. Listar filters by pro_id on a separate context.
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
using ProdutoCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.ProdutoCampoPersonalizado;

namespace MelbeTro.Application
{
    public class ProdutoCampoPersonalizadoAppService : IProdutoCampoPersonalizadoAppService
    {
        /// <summary>
        /// Holds the context that Incluir, Editar and Excluir write through; Salvar sets it to the
        /// unit of work's context.
        /// </summary>
        MelbeTroContext _contexto;
        public ProdutoCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // Defaults to a newly created MelbeTroContext when the argument is null.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<ProdutoCampoPersonalizado> Listar(long codigoProduto)
        {
            // Reads through a fresh context, not _contexto, and returns the repository's
            // IQueryable filtered by pro_id.
            ProdutoCampoPersonalizadoRepository _repositorio = new ProdutoCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(p => p.pro_id == codigoProduto);
        }

        public List<ProdutoCampoPersonalizadoAPI> Salvar(List<ProdutoCampoPersonalizadoAPI> ListaProdutoCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // The helpers are called on this instance so that their writes land in
                    // uow.contexto.
                    ProdutoCampoPersonalizadoAppService appprodutocampopersonalizado = new ProdutoCampoPersonalizadoAppService(uow.contexto);
                    foreach (ProdutoCampoPersonalizadoAPI objprodutocampopersonalizado in ListaProdutoCamposPersonalizados)
                    {
                        ProdutoCampoPersonalizado produtocampopersonalizado = new ProdutoCampoPersonalizado(objprodutocampopersonalizado.pro_id, objprodutocampopersonalizado.cap_id, objprodutocampopersonalizado.pcp_valor);
                        // Example: pcp_id null and "X" inserts; pcp_id 4 and "X" updates row 4;
                        // pcp_id 4 and "" deletes row 4; pcp_id null and "" or null is skipped.
                        if ((objprodutocampopersonalizado.pcp_id == null) && (!String.IsNullOrEmpty(objprodutocampopersonalizado.pcp_valor)))
                        {
                            appprodutocampopersonalizado.Incluir(produtocampopersonalizado);
                        }
                        else if ((objprodutocampopersonalizado.pcp_id != null) && (!String.IsNullOrEmpty(objprodutocampopersonalizado.pcp_valor)))
                        {
                            // The id is copied from the DTO because the entity constructor does
                            // not take one.
                            produtocampopersonalizado.pcp_id = objprodutocampopersonalizado.pcp_id.Value;
                            appprodutocampopersonalizado.Editar(produtocampopersonalizado);
                        }
                        else if ((objprodutocampopersonalizado.pcp_id != null) && (String.IsNullOrEmpty(objprodutocampopersonalizado.pcp_valor)))
                        {
                            appprodutocampopersonalizado.Excluir(objprodutocampopersonalizado.pcp_id.Value);
                        }
                    }
                    // Commit is reached only after every item is handled; the returned list is the
                    // input list, untouched.
                    uow.Commit();
                    return ListaProdutoCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // Any exception in the loop or in Commit rolls back the unit of work and is
                    // then rethrown.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(ProdutoCampoPersonalizado produtoCampoPersonalizado)
        {
            try
            {
                ProdutoCampoPersonalizadoRepository _repositorio = new ProdutoCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(produtoCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(ProdutoCampoPersonalizado produtoCampoPersonalizado)
        {
            try
            {
                ProdutoCampoPersonalizadoRepository _repositorio = new ProdutoCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(produtoCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long ProdutoCampoPersonalizadoId)
        {
            try
            {
                ProdutoCampoPersonalizadoRepository _repositorio = new ProdutoCampoPersonalizadoRepository(_contexto);
                // The entity is fetched by pcp_id first because Deletar works on an entity, not on
                // a key.
                ProdutoCampoPersonalizado entidade = _repositorio.BuscarPorId(ProdutoCampoPersonalizadoId);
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
