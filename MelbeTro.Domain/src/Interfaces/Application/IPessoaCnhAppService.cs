/*
 * Declares CNH records per natural person: lookup by person id, creation and editing from explicit
 * fields, and deletion by record id.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaCnhAppService
    {
        PessoaCnh Buscar(long idPessoaFisica);
        /// <summary>
        /// categoriaCnh is passed as a plain int, and both dates are required DateTime values.
        /// </summary>
        PessoaCnh Incluir(long idPessoaFisica, string numeroCnh, int categoriaCnh, DateTime dataEmissaoCnh, DateTime dataVencimentoCnh);
        PessoaCnh Editar(long idCnhPessoa, long idPessoaFisica, string numeroCnh, int categoriaCnh, DateTime dataEmissaoCnh, DateTime dataVencimentoCnh);
        void Excluir(long idCnhPessoa);
    }
}
