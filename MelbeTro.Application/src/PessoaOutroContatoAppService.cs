/*
 * Creates, reads, updates, lists and deletes a person's other-contact entries, with each call
 * building a fresh repository over a new MelbeTroContext. Single-entry writes load or build a
 * PessoaOutroContato, hand it to the repository and then commit. Listar instead runs a raw SQL
 * query through a generic repository typed to PessoaOutroContatoDTO, joining in the contact type's
 * description and icon columns. IncluirOutroContato replaces a person's whole set from API DTOs.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    /// <summary>
    /// Each method creates its own MelbeTroContext, so no tracked entities or pending changes carry
    /// over between calls.
    /// </summary>
    public class PessoaOutroContatoAppService : IPessoaOutroContatoAppService
    {

        public PessoaOutroContato Buscar(Int64 pessoaId)
        {
            PessoaOutroContatoRepository repository = new PessoaOutroContatoRepository(new MelbeTroContext());

            // The argument goes straight to BuscarPorId as the key, which is the same lookup that
            // Editar and Excluir make with an entry id.
            return repository.BuscarPorId(pessoaId);

        }

        public PessoaOutroContato Incluir(Int64 pessoaId, int tipoOutrosContatos, string outrosContatosDescricao, bool outrosContatosAtivoInativo)
        {
            PessoaOutroContatoRepository repository = new PessoaOutroContatoRepository(new MelbeTroContext());

            PessoaOutroContato outroContatoPessoa = new PessoaOutroContato(pessoaId, tipoOutrosContatos, outrosContatosDescricao, outrosContatosAtivoInativo);
            repository.Inserir(outroContatoPessoa);
            repository.Commit();

            return outroContatoPessoa;
        }

        public PessoaOutroContato Editar(Int64 idOutroContatoPessoa, Int64 pessoaId, int tipoOutrosContatos, string outrosContatosDescricao, bool outrosContatosAtivoInativo)
        {
            PessoaOutroContatoRepository repository = new PessoaOutroContatoRepository(new MelbeTroContext());

            PessoaOutroContato pessoaOutroContato = repository.BuscarPorId(idOutroContatoPessoa);
            // All four fields are overwritten, including the person id, so an edit can move the
            // entry to another person.
            pessoaOutroContato.SetOut_PessoaId(pessoaId);
            pessoaOutroContato.SetOut_TipoOutrosContatos(tipoOutrosContatos);
            pessoaOutroContato.SetOut_OutrosContatosDescricao(outrosContatosDescricao);
            pessoaOutroContato.SetOut_OutrosContatosAtivoInativo(outrosContatosAtivoInativo);
            repository.Editar(pessoaOutroContato);
            repository.Commit();

            return pessoaOutroContato;
        }

        public IEnumerable<PessoaOutroContatoDTO> Listar(Int64 pessoaId, bool apenasAtivos = false)
        {
            RepositoryBase<PessoaOutroContatoDTO> repository = new RepositoryBase<PessoaOutroContatoDTO>(new MelbeTroContext());

            // The inner join leaves out any entry whose toc_id has no matching TipoOutroContato
            // row.
            string query = "select " +
                           "PessoaOutroContato.*, " +
                           "TipoOutroContato.toc_descricao, " +
                           "TipoOutroContato.toc_icone, " +
                           "TipoOutroContato.toc_iconecor " +
                           "from PessoaOutroContato " +
                           "inner join TipoOutroContato on(TipoOutroContato.toc_id = PessoaOutroContato.toc_id) " +
                           "where PessoaOutroContato.pes_id = {0}";

            List<Object> parameters = new List<object>();
            // pessoaId is the first item in the list, matching the {0} placeholder in the query.
            parameters.Add(pessoaId);

            if (apenasAtivos)
            {

                // The filter is added only when apenasAtivos is true, so by default both active
                // and inactive entries are returned.
                query += " and PessoaOutroContato.out_ativo = true";
            }
            return repository.ComandoSql(query, parameters);
        }

        public void Excluir(Int64 idOutroContatoPessoa)
        {
            PessoaOutroContatoRepository repository = new PessoaOutroContatoRepository(new MelbeTroContext());

            PessoaOutroContato pessoaOutroContato = repository.BuscarPorId(idOutroContatoPessoa);
            // The entity is loaded first because Deletar takes an entity rather than an id.
            repository.Deletar(pessoaOutroContato);
            repository.Commit();
        }

        public void IncluirOutroContato(long codPessoa, List<MelbeTro.Domain.DTO.API.PessoaOutroContato> listaOutrosContatos)
        {
            PessoaOutroContatoRepository _repositorio = new PessoaOutroContatoRepository(new MelbeTroContext());
            // Replaces every entry of the person. Existing rows are deleted and committed before
            // any new row is inserted, so an empty list leaves the person with no entries.
            // Every type id is read first, so a missing one throws before any row is touched.
            listaOutrosContatos.Select(c => c.tipo != null ? c.tipo.toc_id.Value : c.toc_id.Value).ToList();
            var existentes = _repositorio.Consultar(oc => oc.pes_id == codPessoa);
            if (existentes.Count() > 0)
            {
                foreach (var ex in existentes)
                {
                    _repositorio.Deletar(ex);
                }
                // The commit runs only when rows existed, so a person with no entries skips an
                // empty save.
                _repositorio.Commit();
            }
            
            foreach (MelbeTro.Domain.DTO.API.PessoaOutroContato contato in listaOutrosContatos)
            {
                int tipo;
                // The nested tipo wins over the flat field. For example, tipo.toc_id = 3 with
                // toc_id = 5 gives tipo = 3, and toc_id is read only when tipo is null.
                if (contato.tipo != null)
                {
                    tipo = contato.tipo.toc_id.Value;
                }
                else
                {
                    tipo = contato.toc_id.Value;
                }
                PessoaOutroContato outroContatoPessoa = new PessoaOutroContato(codPessoa, tipo, contato.out_descricao, contato.out_ativo);
                _repositorio.Inserir(outroContatoPessoa);
                // Each insert is committed on its own, so if a later insert fails, the rows
                // committed before it stay saved and the deleted old rows are not restored.
                _repositorio.Commit();
            }
        }
    }
}
