/*
 * Maintains the retention rows linked to a client. Inclusion treats the given list as the client's
 * complete set: it deletes every stored row for cli_id, commits, then inserts one entity per DTO.
 * Editing and deletion also work on the service's shared context, while Listar opens its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    public class RetencaoClienteFornecedorAppService : IRetencaoClienteFornecedorAppService
    {

        private MelbeTroContext _contexto;
        public RetencaoClienteFornecedorAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        public List<MelbeTro.Domain.DTO.API.RetencaoClienteFornecedor> Incluir(long? cli_id, List<MelbeTro.Domain.DTO.API.RetencaoClienteFornecedor> listaRetencaoCliFor)
        {

            var repository = new RetencaoClienteFornecedorRepository(_contexto);

            // Deletes are committed before any insert. A null or empty list therefore leaves the
            // client with no retention rows at all.
            var retencoes = repository.Consultar(r => r.cli_id == cli_id);

            if (retencoes.Count() > 0)
            {
                foreach(var retencao in retencoes)
                {
                    repository.Deletar(retencao);
                }
                repository.Commit();
            }


            if (listaRetencaoCliFor != null && listaRetencaoCliFor.Count() > 0) { 
                foreach (var ret in listaRetencaoCliFor)
                { 
                        // Each entity is bound to the cli_id argument rather than to a client id
                        // inside the DTO. The definition is cast straight to DefinicaoMercadoria,
                        // and the last constructor argument is always null.
                        var retencaoCliFor = new MelbeTro.Domain.Entities.RetencaoClienteFornecedor(ret.tar_id, (DefinicaoMercadoria)ret.rcf_definicaomercadoria, cli_id, ret.for_id, ret.rcf_percentuaretencao, null);
                        repository.Inserir(retencaoCliFor);

                    // Salvar is called after each single insert inside the loop.
                    repository.Salvar();
                }
            }
            // Returns the caller's DTO list as passed, not the created entities.
            return listaRetencaoCliFor;
        }
        public MelbeTro.Domain.Entities.RetencaoClienteFornecedor Editar(long? cli_id, MelbeTro.Domain.DTO.API.RetencaoClienteFornecedor ret)
        {
            
            var repository = new RetencaoClienteFornecedorRepository(_contexto);
            
            // The row is found by the DTO's rcf_id.
            var retencaoCliFor = repository.BuscarPorId(ret.rcf_id);
            
             // Every field is overwritten from the DTO and cli_id is reassigned, so the row can
             // end up linked to a different client.
             retencaoCliFor.SetTar_Id(ret.tar_id);
             retencaoCliFor.SetTre_DefinicaoMercadoria((DefinicaoMercadoria)ret.rcf_definicaomercadoria);
             retencaoCliFor.SetCli_Id(cli_id);
             retencaoCliFor.SetFor_Id(ret.for_id);
             retencaoCliFor.SetTar_PercentualRetencao(ret.rcf_percentuaretencao);
            repository.Editar(retencaoCliFor);
            repository.Salvar();
           
            return retencaoCliFor;
        }

        public bool Excluir(long id)
        {
            var repository = new RetencaoClienteFornecedorRepository(_contexto);
            // id is matched against cli_id, so every retention row of that client is deleted. True
            // is returned even when none existed.
            var retencoes = repository.Consultar(r => r.cli_id == id);

            if (retencoes.Count() > 0)
            {
                foreach (var retencao in retencoes)
                {
                    repository.Deletar(retencao);
                }
                repository.Commit();
            }
            

            return true;
        }

        /// <summary>
        /// Uses a fresh context rather than the shared one and returns every row in the table.
        /// </summary>
        public IQueryable<MelbeTro.Domain.Entities.RetencaoClienteFornecedor> Listar(string filtro = null)
        {
            var repository = new RetencaoClienteFornecedorRepository(new MelbeTroContext());
            return repository.ListarTodos();
        }
    }
}
