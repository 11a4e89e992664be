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
    public class PessoaFisicaAppService : IPessoaFisicaAppService
    {
        /// <summary>
        /// Obtem os dados de uma pessoa fisica
        /// </summary>
        /// <param name="idPessoa">id da pessoa fisica</param>
        public PessoaFisica Buscar(long idPessoa)
        {
            var repPessoaFisica = new PessoaFisicaRepository(new MelbeTroContext());

            return repPessoaFisica.BuscarPorId(idPessoa);
        }

        /// <summary>
        /// Returns true when at least one physical person of the given company already has this
        /// CPF; the match is on the exact string, so a formatted and an unformatted CPF count as
        /// different values.
        /// </summary>
        public Boolean VerificarCpfExistente(long codigoEmpresa, string cpf)
        {
            var repPessoa = new RepositoryBase<Domain.DTO.PessoaFisicaDTO>(new MelbeTroContext());
            // The list order must follow the placeholders: codigoEmpresa fills {0} and cpf fills
            // {1}.
            List<object> l = new List<object>();
            l.Add(codigoEmpresa);
            l.Add(cpf);
            // The company filter sits in the where clause on pessoa, so rows whose pes_id has no
            // pessoa match are dropped even though the join is a left join.
            string sqlString = @"select pessoafisica.* from pessoafisica 
                                left join pessoa on(pessoafisica.pes_id = pessoa.pes_id)
                                where pessoa.emp_id = {0} and pessoaFisica.pef_cpf = {1}";
            var pessoas = repPessoa.ComandoSql(sqlString, l);

            // Any number of matches, one or many, gives true; only an empty result gives false.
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
        /// Inclui cadastro de pessoa fisica
        /// </summary>
        public PessoaFisica Incluir(long codigoPessoa,
                                    int? estadoCivil,
                                    DateTime? dataNascimento,
                                    int? codigoCidadeNascimento,
                                    DateTime? dataAlteracao,
                                    string generoSexo,
                                    CPF cpfPessoa,
                                    string orgaoExpedidor,
                                    DateTime? dataExpedicao,
                                    string rgUf,
                                    string apelidoPessoa,
                                    string nomePai,
                                    string nomeMae,
                                    decimal? renda,
                                    bool produtorrural,
                                    string rgPessoa = null)
        {
            // A new context is created for the insert, so the returned object is tied to a context
            // that is not kept after the call.
            var repositorioWriteOnly = new PessoaFisicaRepository(new MelbeTroContext());

            // rgPessoa is last among the method parameters because it is optional, but the
            // constructor takes it right after cpfPessoa; keep this order when changing either
            // signature.
            var objPessoaFisica = new PessoaFisica(
                                    codigoPessoa,
                                    estadoCivil,
                                    dataNascimento,
                                    codigoCidadeNascimento,
                                    dataAlteracao,
                                    generoSexo,
                                    cpfPessoa,
                                    rgPessoa,
                                    orgaoExpedidor,
                                    dataExpedicao,
                                    rgUf,
                                    apelidoPessoa,
                                    nomePai,
                                    nomeMae,
                                    renda,
                                    produtorrural);

            repositorioWriteOnly.Inserir(objPessoaFisica);
            // Nothing is written to the database until Commit; Inserir alone only stages the new
            // entity.
            repositorioWriteOnly.Commit();
            return objPessoaFisica;
        }

        /// <summary>
        /// Metodo responsavel por editar uma pessoaFisica
        /// </summary>
        /// <param name="codigoPessoaFisica">Codigo da pessoaFisica</param>
        /// <param name="codigoPessoa">codigo da pessoa atrelado a pessoaFisica</param>
        /// <param name="estadoCivil">id do estado civil atrelado a pessoaFisica</param>
        /// <param name="dataNascimento">data de nascimento atrelado a pessoaFisica</param>
        /// <param name="codigoCidadeNascimento">id da cidade de nascimento atrelado a pessoaFisica</param>
        /// <param name="dataAlteracao">data da alteração atrelado a pessoaFisica</param>
        /// <param name="generoSexo">generoSexo da pessoaFisica</param>
        /// <param name="cpfPessoa">valueObject de cpf da tabela pessoaFisica</param>
        /// <param name="rgPessoa">rg da pessoaFisica</param>
        /// <param name="orgaoExpedidor">orgao expedidor da pessoaFisica</param>
        /// <param name="dataExpedicao">data de expedição do rg da pessoaFisica</param>
        /// <param name="rgUf">estado do rg da pessoaFisica</param>
        /// <param name="apelidoPessoa">apelido da pessoaFisica</param>
        /// <param name="nomePai">nome do pai da pessoaFisica</param>
        /// <param name="nomeMae">nome da mae da pessoaFisica</param>
        /// <param name="renda">renda da pessoaFisica</param>
        /// <param name="produtorrural">se a pessoaFisica é produtor rural</param>
        public PessoaFisica Editar(long codigoPessoaFisica,
                                 long codigoPessoa,
                                 int? estadoCivil,
                                 DateTime? dataNascimento,
                                 int? codigoCidadeNascimento,
                                 DateTime? dataAlteracao,
                                 string generoSexo,
                                 CPF cpfPessoa,
                                 string rgPessoa,
                                 string orgaoExpedidor,
                                 DateTime? dataExpedicao,
                                 string rgUf,
                                 string apelidoPessoa,
                                 string nomePai,
                                 string nomeMae,
                                 decimal? renda,
                                 bool produtorrural)
        {
            var repositorioWriteOnly = new PessoaFisicaRepository(new MelbeTroContext());
            // The entity is loaded and changed in the same context, so Editar and Commit act on
            // the instance that this context already tracks.
            var buscarPessoa = repositorioWriteOnly.BuscarPorId(codigoPessoaFisica);
            // Every field is overwritten from the arguments, so a caller that passes null for a
            // nullable field clears the stored value rather than keeping it.
            buscarPessoa.SetPef_PessoaId(codigoPessoa);
            buscarPessoa.SetPef_EstadoCivilId(estadoCivil);
            buscarPessoa.SetPef_PfDataNascimento(dataNascimento);
            buscarPessoa.SetPef_PfCodigoCidadeNascimento(codigoCidadeNascimento);
            buscarPessoa.SetPef_PfDataAlteracao(dataAlteracao);
            buscarPessoa.SetPef_PfSexo(generoSexo);
            buscarPessoa.SetPef_PfCPF(cpfPessoa);
            buscarPessoa.SetPef_PfRg(rgPessoa);
            buscarPessoa.SetPef_PfOrgaoExpedidor(orgaoExpedidor);
            buscarPessoa.SetPef_PfRgDataExpedicao(dataExpedicao);
            buscarPessoa.SetPef_PfRgUf(rgUf);
            buscarPessoa.SetPef_PfApelido(apelidoPessoa);
            buscarPessoa.SetPef_PfNomePai(nomePai);
            buscarPessoa.SetPef_PfNomeMae(nomeMae);
            buscarPessoa.SetPef_PfRenda(renda);
            buscarPessoa.SetPef_PfProdutorRural(produtorrural);
            repositorioWriteOnly.Editar(buscarPessoa);
            repositorioWriteOnly.Commit();
            return buscarPessoa;
        }

        /// <summary>
        /// Metodo responsavel por excluir uma pessoaFisica
        /// </summary>
        /// <param name="codigoPessoaFisica">Codigo da pessoaFisica</param>
        public void Excluir(long codigoPessoaFisica)
        {
            var repositorioWriteOnly = new PessoaFisicaRepository(new MelbeTroContext());
            // The record is loaded first because Deletar takes the entity instance, not the id.
            var buscarPessoa = repositorioWriteOnly.BuscarPorId(codigoPessoaFisica);
            repositorioWriteOnly.Deletar(buscarPessoa);
            repositorioWriteOnly.Commit();
        }
    }
}
