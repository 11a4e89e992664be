/*
 * Declares natural-person records: lookup, a per-company CPF existence check, creation, editing
 * and deletion.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaFisicaAppService
    {
        PessoaFisica Buscar(long idPessoa);
        /// <summary>
        /// The CPF check takes a plain string, while Incluir and Editar take the CPF value object.
        /// </summary>
        bool VerificarCpfExistente(long codigoEmpresa, string cpf);
        /// <summary>
        /// rgPessoa comes last and is optional in Incluir, but in Editar it is required and sits
        /// right after cpfPessoa, so argument positions differ between the two.
        /// </summary>
        PessoaFisica Incluir(long codigoPessoa, int? estadoCivil, DateTime? dataNascimento, int? codigoCidadeNascimento,
                             DateTime? dataAlteracao, string generoSexo, CPF cpfPessoa, string orgaoExpedidor, DateTime? dataExpedicao, string rgUf, string apelidoPessoa, string nomePai, string nomeMae, decimal? renda, bool produtorrural, string rgPessoa = null);
        PessoaFisica Editar(long codigoPessoaFisica, long codigoPessoa, int? estadoCivil, DateTime? dataNascimento, int? codigoCidadeNascimento,
                            DateTime? dataAlteracao, string generoSexo, CPF cpfPessoa, string rgPessoa, string orgaoExpedidor, DateTime? dataExpedicao, string rgUf, string apelidoPessoa, string nomePai, string nomeMae, decimal? renda, bool produtorrural);
        void Excluir(long codigoPessoaFisica);

    }
}
