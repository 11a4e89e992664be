/*
 * Synchronises the custom field values of a Funcionario with a list received through the API.
 * Salvar runs inside one unit of work, using a second service instance whose _contexto is
 * uow.contexto. Every item becomes an entity that is inserted, edited or deleted according to
 * fcp_id and whether fcp_valor is empty. Incluir, Editar and Excluir each issue one repository
 * call and Salvar on that shared context. The unit of work commits after the loop or rolls back on
 * failure. Listar reads by fun_id through an independent context.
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
using FuncionarioCampoPersonalizadoAPI = MelbeTro.Domain.DTO.API.FuncionarioCampoPersonalizado;

namespace MelbeTro.Application
{
    public class FuncionarioCampoPersonalizadoAppService : IFuncionarioCampoPersonalizadoAppService
    {
        /// <summary>
        /// Context that the private write helpers use; when created by Salvar it is the unit of
        /// work's context.
        /// </summary>
        MelbeTroContext _contexto;
        public FuncionarioCampoPersonalizadoAppService(MelbeTroContext contexto = null)
        {
            // When no context is supplied, a new MelbeTroContext is created and kept for the life
            // of the instance.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IQueryable<FuncionarioCampoPersonalizado> Listar(long codigoFuncionario)
        {
            // Queries on a context of its own, separate from _contexto, and returns the
            // repository's IQueryable filtered by fun_id.
            FuncionarioCampoPersonalizadoRepository _repositorio = new FuncionarioCampoPersonalizadoRepository(new MelbeTroContext());
            return _repositorio.Consultar(f => f.fun_id == codigoFuncionario);
        }

        public List<FuncionarioCampoPersonalizadoAPI> Salvar(List<FuncionarioCampoPersonalizadoAPI> ListaFuncionarioCamposPersonalizados)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // Routing the helper calls through this instance makes every write use
                    // uow.contexto.
                    FuncionarioCampoPersonalizadoAppService appfuncionariocampopersonalizado = new FuncionarioCampoPersonalizadoAppService(uow.contexto);
                    foreach (FuncionarioCampoPersonalizadoAPI objfuncionariocampopersonalizado in ListaFuncionarioCamposPersonalizados)
                    {
                        FuncionarioCampoPersonalizado funcionariocampopersonalizado = new FuncionarioCampoPersonalizado(objfuncionariocampopersonalizado.fun_id, objfuncionariocampopersonalizado.cap_id, objfuncionariocampopersonalizado.fcp_valor);
                        // Example: fcp_id null with "A" inserts; fcp_id 12 with "A" edits row 12;
                        // fcp_id 12 with "" deletes row 12; fcp_id null with "" or null fits no
                        // branch and is ignored.
                        if ((objfuncionariocampopersonalizado.fcp_id == null) && (!String.IsNullOrEmpty(objfuncionariocampopersonalizado.fcp_valor)))
                        {
                            appfuncionariocampopersonalizado.Incluir(funcionariocampopersonalizado);
                        }
                        else if ((objfuncionariocampopersonalizado.fcp_id != null) && (!String.IsNullOrEmpty(objfuncionariocampopersonalizado.fcp_valor)))
                        {
                            // The key is not part of the constructor, so it is set here so that
                            // Editar addresses the existing row.
                            funcionariocampopersonalizado.fcp_id = objfuncionariocampopersonalizado.fcp_id.Value;
                            appfuncionariocampopersonalizado.Editar(funcionariocampopersonalizado);
                        }
                        else if ((objfuncionariocampopersonalizado.fcp_id != null) && (String.IsNullOrEmpty(objfuncionariocampopersonalizado.fcp_valor)))
                        {
                            appfuncionariocampopersonalizado.Excluir(objfuncionariocampopersonalizado.fcp_id.Value);
                        }
                    }
                    // Reached only when no item threw; the caller's list is handed back as it came
                    // in.
                    uow.Commit();
                    return ListaFuncionarioCamposPersonalizados;
                }
                catch (Exception e)
                {
                    // A failure anywhere in the loop or in Commit rolls back the unit of work
                    // before the exception is rethrown.
                    uow.Rollback();
                    throw e;
                }
            }
        }

        private bool Incluir(FuncionarioCampoPersonalizado funcionarioCampoPersonalizado)
        {
            try
            {
                FuncionarioCampoPersonalizadoRepository _repositorio = new FuncionarioCampoPersonalizadoRepository(_contexto);
                _repositorio.Inserir(funcionarioCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Editar(FuncionarioCampoPersonalizado funcionarioCampoPersonalizado)
        {
            try
            {
                FuncionarioCampoPersonalizadoRepository _repositorio = new FuncionarioCampoPersonalizadoRepository(_contexto);
                _repositorio.Editar(funcionarioCampoPersonalizado);
                _repositorio.Salvar();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool Excluir(long FuncionarioCampoPersonalizadoId)
        {
            try
            {
                FuncionarioCampoPersonalizadoRepository _repositorio = new FuncionarioCampoPersonalizadoRepository(_contexto);
                // Excluir must load the entity by id because the repository's Deletar expects an
                // entity instance.
                FuncionarioCampoPersonalizado entidade = _repositorio.BuscarPorId(FuncionarioCampoPersonalizadoId);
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
