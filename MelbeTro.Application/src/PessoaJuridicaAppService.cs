using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System.Linq.Expressions;
using System.Data.Entity;

namespace MelbeTro.Application
{
    /// <summary>
    /// Each method builds its own MelbeTroContext, so every call works on a fresh context and nothing
    /// tracked by one call is seen by another.
    /// </summary>
    public class PessoaJuridicaAppService : IPessoaJuridicaAppService
    {
        /// <summary>
        /// Busca pessoa juridica
        /// </summary>
        /// <param name="idPessoa">id da pessoa juridica</param>
        public PessoaJuridica Buscar(long idPessoa)
        {
            var repPessoaJuridica = new PessoaJuridicaRepository(new MelbeTroContext());

            return repPessoaJuridica.BuscarPorId(idPessoa);
        }

        /// <summary>
        /// Returns true when a company person of the given company already has this CNPJ; the match
        /// is on the exact string, so formatting must match the stored value.
        /// </summary>
        public Boolean VerificarCnpjExistente(long codigoEmpresa, string cnpj)
        {
            var repPessoa = new RepositoryBase<Domain.DTO.PessoaJuridicaDTO>(new MelbeTroContext());
            // The list order must follow the placeholders: codigoEmpresa fills {0} and cnpj fills
            // {1}.
            List<object> l = new List<object>();
            l.Add(codigoEmpresa);
            l.Add(cnpj);
            // Filtering on pessoa.emp_id in the where clause drops rows without a matching pessoa,
            // so the left join behaves as an inner join.
            string sqlString = @"select pessoajuridica.* from pessoajuridica 
                                left join pessoa on(pessoajuridica.pes_id = pessoa.pes_id)
                                where pessoa.emp_id = {0} and pessoajuridica.pej_cnpj = {1}";
            var pessoas = repPessoa.ComandoSql(sqlString, l);

            // Any number of matches gives true; only an empty result gives false.
            if (pessoas.Count() == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Inclui cadastro de pessoa juridica
        /// </summary>
        public PessoaJuridica Incluir(long codigoPessoa,
                                      DateTime? dataFundacao,
                                      CNPJ cnpjPessoa,
                                      InscricaoEstadual inscricaoEstadualPessoa,
                                      string nomeFantasia,
                                      string inscricaoMunicipal,
                                      string pessoaContato,
                                      Email emailPessoaContato,
                                      bool baixadoReceita,
                                      DateTime? dataBaixaSefaz,
                                      bool naoImprimirDuplicatas)
        {
            //abre o contexto de inserção de dados
            var repositorioWriteOnly = new PessoaJuridicaRepository(new MelbeTroContext());

            //cria um novo objeto 
            var objPessoaJuridica = new PessoaJuridica(
                                            codigoPessoa,
                                            dataFundacao,
                                            cnpjPessoa,
                                            inscricaoEstadualPessoa,
                                            nomeFantasia,
                                            inscricaoMunicipal,
                                            pessoaContato,
                                            emailPessoaContato,
                                            baixadoReceita,
                                            dataBaixaSefaz,
                                            naoImprimirDuplicatas);

            //chama o método que irá persistir os dados do objeto
            repositorioWriteOnly.Inserir(objPessoaJuridica);

            //confirma a inclusão no banco de dados
            repositorioWriteOnly.Commit();
            // Returned after Commit, so the entity holds whatever the save filled in.
            return objPessoaJuridica;
        }

        /// <summary>
        /// Metodo responsavel por editar uma pessoaJuridica
        /// </summary>
        /// <param name="idPessoaJuridica">Codigo da pessoaJuridica</param>
        /// <param name="codigoPessoa">codigo da pessoa atrelado a pessoaJuridica</param>
        /// <param name="dataFundacao">data de fundação da pessoaJuridica</param>
        /// <param name="cnpjPessoa">value object cnpj atrelado a pessoa juridica</param>
        /// <param name="inscricaoEstadualPessoa">value object inscricao estadual atrelado a pessoa juridica</param>
        /// <param name="nomeFantasia">nome fantasia da pessoaJuridica</param>
        /// <param name="inscricaoMunicipal">inscricao municipal da pessoaJuridica</param>
        /// <param name="pessoaContato">pessoa de contato da pessoaJuridica</param>
        /// <param name="emailPessoaContato">value object email de contato atrelado a pessoa juridica</param>
        /// <param name="baixadoReceita">se a pessoaJuridica está baixada na receita</param>
        /// <param name="dataBaixaSefaz">data de baixado receita da pessoaJuridica</param>
        /// <param name="naoImprimirDuplicatas">se pessoa não deve imprimir duplicatas</param>
        public PessoaJuridica Editar(long idPessoaJuridica,
                                 long codigoPessoa,
                                 DateTime? dataFundacao,
                                 CNPJ cnpjPessoa,
                                 InscricaoEstadual inscricaoEstadualPessoa,
                                 string nomeFantasia,
                                 string inscricaoMunicipal,
                                 string pessoaContato,
                                 Email emailPessoaContato,
                                 bool baixadoReceita,
                                 DateTime? dataBaixaSefaz,
                                 bool naoImprimirDuplicatas)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaJuridicaRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaJuridica = repositorioWriteOnly.BuscarPorId(idPessoaJuridica);

            //abre os métodos para alteração dentro do caso de uso
            buscarPessoaJuridica.SetPej_NomeFantasia(nomeFantasia);
            // All fields are overwritten from the arguments, including the owning pessoa id, so a
            // partial edit must first load and resend the current values.
            buscarPessoaJuridica.SetPes_ID(codigoPessoa);
            buscarPessoaJuridica.SetPej_DataFundacao(dataFundacao);
            buscarPessoaJuridica.SetPej_Cnpj(cnpjPessoa);
            buscarPessoaJuridica.SetPej_InscricaoEstadual(inscricaoEstadualPessoa);
            buscarPessoaJuridica.SetPej_InscricaoMunicipal(inscricaoMunicipal);
            buscarPessoaJuridica.SetPej_PessoaContato(pessoaContato);
            buscarPessoaJuridica.SetPej_EmailPessoaContato(emailPessoaContato);
            buscarPessoaJuridica.SetPej_BaixadoReceita(baixadoReceita);
            // The write-off date is set apart from the baixadoReceita flag; the two are not
            // checked against each other here.
            buscarPessoaJuridica.SetPej_DataBaixaSefaz(dataBaixaSefaz);
            buscarPessoaJuridica.SetPej_NaoImprimirDuplicatas(naoImprimirDuplicatas);

            //executa a alteração na base de dados
            repositorioWriteOnly.Editar(buscarPessoaJuridica);

            //confirma a alteração na base de dados
            repositorioWriteOnly.Commit();
            // Returns the same tracked instance after Commit, with the values just written.
            return buscarPessoaJuridica;

        }

        /// <summary>
        /// Metodo responsavel por excluir uma pessoaJuridica
        /// </summary>
        /// <param name="idPessoaJuridica">Codigo da pessoaJuridica</param>
        public void Excluir(long idPessoaJuridica)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaJuridicaRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaJuridica = repositorioWriteOnly.BuscarPorId(idPessoaJuridica);

            //executa a exclusão na base de dados
            repositorioWriteOnly.Deletar(buscarPessoaJuridica);

            //confirma a exclusão na base de dados
            repositorioWriteOnly.Commit();
        }
    }
}
