/*
 * Manages report groups stored through a MongoDB repository: lookup by id, create, edit, delete
 * and list for a company and location. Each method creates its own MongoDbRepository, so calls
 * share no state. A record with emp_id and loc_id both zero counts as a system default: edit and
 * delete refuse it, and listing appends defaults after the caller's groups. Input arrives as
 * dynamic objects whose id, emp_id, loc_id and nome members are bound at runtime.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public class GrupoRelatorioAppService : IGrupoRelatorioAppService
    {
        public GrupoRelatorio BuscarPorId(Guid idGrupoRelatorio)
        {
            MongoDbRepository<GrupoRelatorio> _repositorio = new MongoDbRepository<GrupoRelatorio>();
            return _repositorio.RetornarPorId(idGrupoRelatorio);
        }

        public GrupoRelatorio Editar(dynamic dadosGrupoRelatorio)
        {
            MongoDbRepository<GrupoRelatorio> _repositorio = new MongoDbRepository<GrupoRelatorio>();

            // The dynamic id is cast to Guid at runtime, so a value that cannot convert throws
            // before any permission check runs.
            GrupoRelatorio grupoRelatorio = _repositorio.RetornarPorId((Guid)dadosGrupoRelatorio.id);


            // When no record matches the id, nothing is written and null is returned.
            if (grupoRelatorio != null)
            {
                if (grupoRelatorio.emp_id == 0 && grupoRelatorio.loc_id == 0)
                {
                    throw new Exception("Você não pode alterar um grupo de relatório padrão do sistema.");
                }

                // A positive stored emp_id must equal the caller's. A stored zero passes any
                // caller: stored emp_id 0 and loc_id 5 with caller emp_id 9 skips this check, and
                // only loc_id is compared.
                if (grupoRelatorio.emp_id > 0 && grupoRelatorio.emp_id != dadosGrupoRelatorio.emp_id)
                {
                    throw new Exception("Você não tem permissão para alterar este grupo de relatório.");
                }

                if (grupoRelatorio.loc_id > 0 && grupoRelatorio.loc_id != dadosGrupoRelatorio.loc_id)
                {
                    throw new Exception("Você não tem permissão para alterar este grupo de relatório.");
                }

                // Once the checks pass, the caller's emp_id and loc_id replace the stored values.
                grupoRelatorio.emp_id = dadosGrupoRelatorio.emp_id;
                grupoRelatorio.loc_id = dadosGrupoRelatorio.loc_id;
                grupoRelatorio.Nome = dadosGrupoRelatorio.nome;
                
                _repositorio.Alterar(grupoRelatorio.Id, grupoRelatorio);
            }

            return grupoRelatorio;
        }

        public GrupoRelatorio Excluir(dynamic dadosGrupoRelatorio)
        {
            MongoDbRepository<GrupoRelatorio> _repositorio = new MongoDbRepository<GrupoRelatorio>();

            GrupoRelatorio grupoRelatorio = _repositorio.RetornarPorId((Guid)dadosGrupoRelatorio.id);


            if (grupoRelatorio != null)
            {
                // The same default and ownership checks as in Editar run before the record is
                // removed.
                if (grupoRelatorio.emp_id == 0 && grupoRelatorio.loc_id == 0)
                {
                    throw new Exception("Você não pode excluir um  grupo de relatório padrão do sistema.");
                }

                if (grupoRelatorio.emp_id > 0 && grupoRelatorio.emp_id != dadosGrupoRelatorio.emp_id)
                {
                    throw new Exception("Você não tem permissão para excluir este grupo de relatório.");
                }

                if (grupoRelatorio.loc_id > 0 && grupoRelatorio.loc_id != dadosGrupoRelatorio.loc_id)
                {
                    throw new Exception("Você não tem permissão para excluir este grupo de relatório.");
                }


                _repositorio.Excluir(grupoRelatorio);
            }

            // Returns the removed entity, or null when the id matched nothing.
            return grupoRelatorio;
        }

        public GrupoRelatorio Incluir(dynamic dadosGrupoRelatorio)
        {
            MongoDbRepository<GrupoRelatorio> _repositorio = new MongoDbRepository<GrupoRelatorio>();
            // No ownership checks run on creation, so passing emp_id and loc_id of zero creates a
            // record that later calls treat as a system default.
            GrupoRelatorio grupoRelatorio = new GrupoRelatorio();


            grupoRelatorio.emp_id = dadosGrupoRelatorio.emp_id;
            grupoRelatorio.loc_id = dadosGrupoRelatorio.loc_id;       
            grupoRelatorio.Nome = dadosGrupoRelatorio.nome;

            _repositorio.Incluir(grupoRelatorio);
            return grupoRelatorio;
        }

        public IList<GrupoRelatorio> Listar(dynamic parametros)
        {
            MongoDbRepository<GrupoRelatorio> _repositorio = new MongoDbRepository<GrupoRelatorio>();


            // Assigning from dynamic converts implicitly to int and long, so a missing or
            // non-numeric member throws at runtime.
            int codigoEmpresa = parametros.codigoEmpresa;
            long codigoLocal = parametros.codigoLocal;

            var gruposRelatorios = _repositorio.BuscarPor(r => r.emp_id == codigoEmpresa && r.loc_id == codigoLocal);

            // Defaults come from a second query. When the caller passes codigoEmpresa 0 and
            // codigoLocal 0, both queries match the same records, and each default appears twice.
            var gruposRelatoriosPadrao = _repositorio.BuscarPor(r => r.emp_id == 0 && r.loc_id == 0);

           // The caller's own groups come first and the defaults follow, each kept in the order
           // the repository returned them.
           var listaFinal = new List<GrupoRelatorio>();

            foreach (var grupoRelatorio in gruposRelatorios)
            {            
                listaFinal.Add(grupoRelatorio);              
            }

            foreach (var grupoRelatorio in gruposRelatoriosPadrao)
            {
                listaFinal.Add(grupoRelatorio);
            }

            return listaFinal;
        }
    }
}
