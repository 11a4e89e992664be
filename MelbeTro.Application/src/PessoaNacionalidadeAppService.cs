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
    public class PessoaNacionalidadeAppService : IPessoaNacionalidadeAppService
    {
        /// <summary>
        /// Obtem os dados de um pessoa Nacionalidade
        /// </summary>
        /// <param name="idPessoaFisica">Codigo da pessoaNacionalidade</param>
        public PessoaNacionalidade Buscar(long idPessoaFisica)
        {
            var repPessoaNacionalidade = new PessoaNacionalidadeRepository(new MelbeTroContext());

            // Looks up by the primary key of the nationality record, whatever the parameter name
            // says about the physical person.
            return repPessoaNacionalidade.BuscarPorId(idPessoaFisica);
        }

        /// <summary>
        /// Inclui cadastro de pessoa nacionalidade
        /// </summary>
        public PessoaNacionalidade Incluir(int idPais,
                                           long idPessoaFisica,
                                           DateTime? dataEntradaPais,
                                           string observacao,
                                           bool naturalizadoBrasil)
        {
            //abre o contexto de inserção de dados
            var repositorioWriteOnly = new PessoaNacionalidadeRepository(new MelbeTroContext());

            //cria um novo objeto 
            var objPessoaNacionalidade = new PessoaNacionalidade(
                                              idPais,
                                              idPessoaFisica,
                                              dataEntradaPais,
                                              observacao,
                                              naturalizadoBrasil);

            //chama o método que irá persistir os dados do objeto
            repositorioWriteOnly.Inserir(objPessoaNacionalidade);

            //confirma a inclusão no banco de dados
            repositorioWriteOnly.Commit();
            // Returned after Commit, so the entity holds whatever the save filled in.
            return objPessoaNacionalidade;
        }

        /// <summary>
        /// Metodo responsavel por editar uma pessoaNacionalidade
        /// </summary>
        /// <param name="idPessoaNacionalidade">Codigo da pessoaNacionalidade</param>
        /// <param name="idPais">codigo do pais atrelado a pessoaNacionalidade</param>
        /// <param name="idPessoaFisica">codigo da pessoa fisica atrelado a pessoaNacionalidade</param>
        /// <param name="dataEntradaPais">data de entrada do pais estrangeiro atrelado a pessoaNacionalidade</param>
        /// <param name="observacao">observação da pessoaNacionalidade</param>
        /// <param name="naturalizadoBrasil">se naturalizado brasileiro da pessoaNacionalidade</param>
        public PessoaNacionalidade Editar(long idPessoaNacionalidade,
                                          int idPais,
                                          long idPessoaFisica,
                                          DateTime? dataEntradaPais,
                                          string observacao,
                                          bool naturalizadoBrasil)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaNacionalidadeRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaNacionalidade = repositorioWriteOnly.BuscarPorId(idPessoaNacionalidade);

            //abre os métodos para alteração dentro do caso de uso
            buscarPessoaNacionalidade.SetPef_id(idPessoaFisica);
            // idPais is an int while the other ids are long, matching the constructor and the
            // setter.
            buscarPessoaNacionalidade.SetPse_id(idPais);
            buscarPessoaNacionalidade.SetPen_dataEntradaPais(dataEntradaPais);
            buscarPessoaNacionalidade.SetPen_observacao(observacao);
            buscarPessoaNacionalidade.SetPen_naturalizadoBrasil(naturalizadoBrasil);

            //executa a alteração na base de dados
            repositorioWriteOnly.Editar(buscarPessoaNacionalidade);

            //confirma a alteração na base de dados
            repositorioWriteOnly.Commit();
            // Returns the same tracked instance after Commit, with the values just written.
            return buscarPessoaNacionalidade;

        }

        /// <summary>
        /// Metodo responsavel por excluir uma pessoaNacionalidade
        /// </summary>
        /// <param name="idPessoaNacionalidade">Codigo da pessoaNacionalidade</param>
        public void Excluir(long idPessoaNacionalidade)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaNacionalidadeRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaNacionalidade = repositorioWriteOnly.BuscarPorId(idPessoaNacionalidade);

            //executa a exclusão na base de dados
            repositorioWriteOnly.Deletar(buscarPessoaNacionalidade);

            //confirma a exclusão na base de dados
            repositorioWriteOnly.Commit();
        }

        /// <summary>
        /// Método responsável por inserir pessoa nacionaldiade
        /// </summary>
        /// <param name="codPessFisica">código da pessoa física</param>
        /// <param name="listaNacionalidade">lista com objetos das nacionalidades da pessoa física</param>
        public void IncluirNacionalidade(long codPessFisica, List<Domain.DTO.API.PessoaNacionalidade> listaNacionalidade)
        {
            // Replaces the whole set of nationalities of the person: the existing rows are deleted
            // first, then one row is inserted for each item of the list.
            var context = new MelbeTroContext();
            var repository = new PessoaNacionalidadeRepository(context);

            using (var transacao = context.Database.BeginTransaction())
            {
                var query = repository.Consultar(n => n.pef_id == codPessFisica);

                // The deletes and the inserts run in one database transaction, so if an insert
                // fails, the old rows are kept and nothing of the new list is saved.
                if (query.Count() > 0)
                {
                    foreach (PessoaNacionalidade pnac in query)
                    {
                        repository.Deletar(pnac);
                    }

                    // An empty listaNacionalidade therefore leaves the person with no nationality at
                    // all.
                    repository.Commit();
                }

                foreach (Domain.DTO.API.PessoaNacionalidade nac in listaNacionalidade)
                {
                    int idPais;

                    // The country id comes from the nested pais object when it is sent, and from the
                    // flat pse_id otherwise; the nested value takes precedence.
                    if (nac.pais != null)
                    {
                        // The nested pse_id is cast to int, so a value outside the int range does not
                        // fit here.
                        idPais = (int)nac.pais.pse_id;
                    }
                    else
                    {
                        idPais = nac.pse_id;
                    }

                    var pNac = new PessoaNacionalidade(idPais,
                                                       codPessFisica,
                                                       nac.pen_dataentradapais,
                                                       nac.pen_observacao,
                                                       nac.pen_naturalizadobrasil);

                    repository.Inserir(pNac);
                    // Each item is saved on its own, inside the single transaction confirmed below.
                    repository.Commit();
                }

                transacao.Commit();
            }
        }
    }
}
