/*
 * Declares legal-person records: lookup, a per-company CNPJ existence check taking a string, and
 * create, edit and delete using the CNPJ, InscricaoEstadual and Email value objects.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaJuridicaAppService
    {
        PessoaJuridica Buscar(long idPessoa);
        bool VerificarCnpjExistente(long codigoEmpresa, string cnpj);
        /// <summary>
        /// Editar repeats Incluir's parameters after the record id. dataBaixaSefaz is nullable and
        /// sits beside the baixadoReceita flag.
        /// </summary>
        PessoaJuridica Incluir(long codigoPessoa, DateTime? dataFundacao, CNPJ cnpjPessoa, InscricaoEstadual inscricaoEstadualPessoa,
                               string nomeFantasia, string inscricaoMunicipal, string pessoaContato, Email emailPessoaContato, bool baixadoReceita, DateTime? dataBaixaSefaz, bool naoImprimirDuplicatas);
        PessoaJuridica Editar(long idPessoaJuridica, long codigoPessoa, DateTime? dataFundacao, CNPJ cnpjPessoa, InscricaoEstadual inscricaoEstadualPessoa,
                              string nomeFantasia, string inscricaoMunicipal, string pessoaContato, Email emailPessoaContato, bool baixadoReceita, DateTime? dataBaixaSefaz, bool naoImprimirDuplicatas);
        void Excluir(long idPessoaJuridica);
    }
}
