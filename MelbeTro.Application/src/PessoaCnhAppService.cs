/*
 * Looks up, creates, updates and deletes PessoaCnh records through PessoaCnhRepository. Every
 * method creates its own repository over a new MelbeTroContext. Each change is committed before
 * the method returns, so a caller cannot group several changes into one transaction.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using System;

namespace MelbeTro.Application
{
    public class PessoaCnhAppService : IPessoaCnhAppService
    {

        /// <summary>
        /// Passes idPessoaFisica straight to BuscarPorId, so it is used as the record's key.
        /// </summary>
        public PessoaCnh Buscar(long idPessoaFisica)
        {
            var pessoaCnhRepository = new PessoaCnhRepository(new MelbeTroContext());
            return pessoaCnhRepository.BuscarPorId(idPessoaFisica);
        }

        /// <summary>
        /// Creates the record with the given data and commits it at once.
        /// </summary>
        public PessoaCnh Incluir(long idPessoaFisica, string numeroCnh, int categoriaCnh, DateTime dataEmissaoCnh, DateTime dataVencimentoCnh)
        {
            var pessoaCnhRepository = new PessoaCnhRepository(new MelbeTroContext());
            var pessoaCnh = new PessoaCnh( idPessoaFisica, numeroCnh,  categoriaCnh,  dataEmissaoCnh,  dataVencimentoCnh);
            pessoaCnhRepository.Inserir(pessoaCnh);
            pessoaCnhRepository.Commit();

            return pessoaCnh;
        }

        /// <summary>
        /// Loads the record by idCnhPessoa and overwrites every field, including pef_id, so the
        /// record can be moved to another person.
        /// </summary>
        public PessoaCnh Editar( long idCnhPessoa, long idPessoaFisica, string numeroCnh, int categoriaCnh, DateTime dataEmissaoCnh, DateTime dataVencimentoCnh)
        {
            var pessoaCnhRepository = new PessoaCnhRepository(new MelbeTroContext());
            var pessoaCnh = pessoaCnhRepository.BuscarPorId(idCnhPessoa);
            pessoaCnh.SetPef_id( idPessoaFisica);
            pessoaCnh.SetCnh_numero( numeroCnh);
            pessoaCnh.SetCnh_categoria( categoriaCnh);
            pessoaCnh.SetCnh_dataEmissao( dataEmissaoCnh);
            pessoaCnh.SetCnh_dataVencimento( dataVencimentoCnh);

            pessoaCnhRepository.Editar(pessoaCnh);
            pessoaCnhRepository.Commit();

            return pessoaCnh;
        }

        /// <summary>
        /// Loads the record by id and deletes it in the same context before committing.
        /// </summary>
        public void Excluir(long idCnhPessoa)
        {
            var pessoaCnhRepository = new PessoaCnhRepository(new MelbeTroContext());
            var pessoaCnh = pessoaCnhRepository.BuscarPorId(idCnhPessoa);
            pessoaCnhRepository.Deletar(pessoaCnh);
            pessoaCnhRepository.Commit();
        }
    }
}
