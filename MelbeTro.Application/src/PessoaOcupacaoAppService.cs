using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace MelbeTro.Application
{
    /// <summary>
    /// Each method builds its own MelbeTroContext, so every call works on a fresh context and nothing
    /// tracked by one call is seen by another.
    /// </summary>
    public class PessoaOcupacaoAppService : IPessoaOcupacaoAppService
    {
        /// <summary>
        /// Obtem os dados de um pessoa ocupação
        /// </summary>
        /// <param name="idPessoaFisica">Codigo da pessoaOcupacao</param>
        public PessoaOcupacao Buscar(long idPessoaFisica)
        {
            var repPessoaOcupacao = new PessoaOcupacaoRepository(new MelbeTroContext());

            // Looks up by the primary key of the occupation record, whatever the parameter name
            // says about the physical person.
            return repPessoaOcupacao.BuscarPorId(idPessoaFisica);
        }

        /// <summary>
        /// Inclui cadastro de pessoa ocupação
        /// </summary>
        public PessoaOcupacao Incluir(long idPessoaFisica,
                                      int idCbo,
                                      bool ocupacaoPrincipal)
        {
            //abre o contexto de inserção de dados
            var repositorioWriteOnly = new PessoaOcupacaoRepository(new MelbeTroContext());

            //cria um novo objeto 
            var objPessoaOcupacao = new PessoaOcupacao(
                                              idPessoaFisica,
                                              idCbo,
                                              ocupacaoPrincipal);

            //chama o método que irá persistir os dados do objeto
            repositorioWriteOnly.Inserir(objPessoaOcupacao);

            //confirma a inclusão no banco de dados
            repositorioWriteOnly.Commit();
            return objPessoaOcupacao;
        }

        /// <summary>
        /// Metodo responsavel por editar uma pessoaOcupacao
        /// </summary>
        /// <param name="idPessoaOcupacao">Codigo da pessoaOcupacao</param>
        /// <param name="idPessoaFisica">codigo da pessoai fisica atrelado a pessoa ocupacao</param>
        /// <param name="idCbo">id da CBO atrelado a pessoaOcupacao</param>
        /// <param name="ocupacaoPrincipal">se a pessoaOcupacao é principal</param>
        public PessoaOcupacao Editar(long idPessoaOcupacao,
                                 long idPessoaFisica,
                                 int idCbo,
                                 bool ocupacaoPrincipal)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaOcupacaoRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaOcupacao = repositorioWriteOnly.BuscarPorId(idPessoaOcupacao);

            //abre os métodos para alteração dentro do caso de uso
            buscarPessoaOcupacao.SetPoc_PessoaFisicaId(idPessoaFisica);
            // The CBO and the main-occupation flag are overwritten; nothing here keeps a single
            // main occupation per person.
            buscarPessoaOcupacao.SetPoc_CboId(idCbo);
            buscarPessoaOcupacao.SetPoc_OcupacaoPrincipal(ocupacaoPrincipal);

            //executa a alteração na base de dados
            repositorioWriteOnly.Editar(buscarPessoaOcupacao);

            //confirma a alteração na base de dados
            repositorioWriteOnly.Commit();
            return buscarPessoaOcupacao;

        }

        /// <summary>
        /// Metodo responsavel por excluir uma pessoaOcupacao
        /// </summary>
        /// <param name="idPessoaOcupacao">Codigo da pessoaOcupacao</param>
        public void Excluir(long idPessoaOcupacao)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaOcupacaoRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaOcupacao = repositorioWriteOnly.BuscarPorId(idPessoaOcupacao);

            //executa a exclusão na base de dados
            repositorioWriteOnly.Deletar(buscarPessoaOcupacao);

            //confirma a exclusão na base de dados
            repositorioWriteOnly.Commit();
        }

        /// <summary>
        /// método responsável por inserir ocupação
        /// </summary>
        /// <param name="codPessFisica">id da pessoa física</param>
        /// <param name="listaOcupacao">lista com os dados das ocupações da pessoa física</param>
        public void IncluirOcupacao(long codPessFisica, List<Domain.DTO.API.PessoaOcupacao> listaOcupacao)
        {
            // Replaces the whole set of occupations of the person: the existing rows are deleted
            // and committed first, then each item of the list is inserted.
            var repository = new PessoaOcupacaoRepository(new MelbeTroContext());

            if (listaOcupacao.Any(o => (o.cbo != null ? o.cbo.cbo_id : o.cbo_id) == null))
            {
                throw new InvalidOperationException("Ocupação sem CBO informado.");
            }

            var query = repository.Consultar(o => o.pef_id == codPessFisica);

            if (query.Count() > 0)
            {
                foreach (PessoaOcupacao pnac in query)
                {
                    repository.Deletar(pnac);
                }

                // An empty listaOcupacao therefore leaves the person with no occupation, and a
                // failure during the inserts leaves only part of the new list saved.
                repository.Commit();
            }

            foreach (Domain.DTO.API.PessoaOcupacao ocp in listaOcupacao)
            {
                int? idCbo;

                // The nested cbo object takes precedence over the flat cbo_id.
                if (ocp.cbo != null)
                {
                    idCbo = ocp.cbo.cbo_id;
                }
                else
                {
                    idCbo = ocp.cbo_id;
                }

                // idCbo is nullable; the list is checked before the old occupations are deleted,
                // so the cast to int never receives null here.
                var pnac = new PessoaOcupacao(codPessFisica,
                                                   (int)idCbo,
                                                   ocp.poc_principal);

                repository.Inserir(pnac);
                // Each item is committed on its own, so every occupation is saved in a separate
                // transaction.
                repository.Commit();
            }
        }
    }
}
