using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Application
{
    /// <summary>
    /// Handles the state tax registrations of a physical person, each linked to a pessoa fisica id
    /// and a person address id.
    /// </summary>
    public class PessoaFisicaInscEstadualAppService : IPessoaFisicaInscEstadualAppService
    {
        /// <summary>
        /// Obtem os dados de uma pessoaInscEstadual
        /// </summary>
        /// <param name="idPessoaInscEstadual">Codigo da pessoaInscEstadual</param>
        public PessoaFisicaInscEstadual Buscar(long idPessoaInscEstadual)
        {
            var repPessoaInscEstadual = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            return repPessoaInscEstadual.BuscarPorId(idPessoaInscEstadual);
        }

        /// <summary>
        /// Inclui cadastro de pessoa inscricao estadual
        /// </summary>
        public PessoaFisicaInscEstadual Incluir(InscricaoEstadual inscricaoEstadualPessoa,
                                                long idPessoaFisica,
                                                long idEnderecoPessoa,
                                                bool pessoaInscEstadualAtiva)
        {
            //abre o contexto de inserção de dados
            var repositorioWriteOnly = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            //cria um novo objeto 
            var objPessoaFisicaInscEstadual = new PessoaFisicaInscEstadual(
                                                inscricaoEstadualPessoa,
                                                idPessoaFisica,
                                                idEnderecoPessoa,
                                                pessoaInscEstadualAtiva);

            //chama o método que irá persistir os dados do objeto
            repositorioWriteOnly.Inserir(objPessoaFisicaInscEstadual);

            //confirma a inclusão no banco de dados
            repositorioWriteOnly.Commit();

            //retorna o objeto
            return objPessoaFisicaInscEstadual;
        }

        /// <summary>
        /// Metodo responsavel por editar uma pessoaInscEstadual
        /// </summary>
        /// <param name="idPessoaInscEstadual">Codigo da pessoaInscEstadual</param>
        /// <param name="inscricaoEstadualPessoa">value object inscricao estadual atrelado a pessoa inscricao estadual</param>
        /// <param name="idPessoaFisica">codigo da pessoa fisica atrelado a pessoa inscricao estadual</param>
        /// <param name="idEnderecoPessoa">codigo da pessoa endereco atrelado a pessoa inscricao estadual</param>
        /// <param name="pessoaInscEstadualAtiva">se dados estão ativos</param>
        public PessoaFisicaInscEstadual Editar(long idPessoaInscEstadual,
                                         InscricaoEstadual inscricaoEstadualPessoa,
                                         long idPessoaFisica,
                                         long idEnderecoPessoa,
                                         bool pessoaInscEstadualAtiva)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaInscEstadual = repositorioWriteOnly.BuscarPorId(idPessoaInscEstadual);

            //abre os métodos para alteração dentro do caso de uso
            buscarPessoaInscEstadual.SetPie_inscricaoEstadual(inscricaoEstadualPessoa);
            // The registration can be moved to another person and another address here, since both
            // ids are always overwritten along with the active flag.
            buscarPessoaInscEstadual.SetPef_id(idPessoaFisica);
            buscarPessoaInscEstadual.SetPee_id(idEnderecoPessoa);
            buscarPessoaInscEstadual.SetPie_ativo(pessoaInscEstadualAtiva);

            //executa a alteração na base de dados
            repositorioWriteOnly.Editar(buscarPessoaInscEstadual);

            //confirma a alteração na base de dados
            repositorioWriteOnly.Commit();

            // Returns the same tracked instance after Commit, with the values just written.
            return buscarPessoaInscEstadual;
        }

        /// <summary>
        /// Metodo responsavel por excluir uma pessoaInscEstadual
        /// </summary>
        /// <param name="idPessoaInscEstadual">Codigo da pessoaInscEstadual</param>
        public void Excluir(long idPessoaInscEstadual)
        {
            //abre o contexto de banco de dados
            var repositorioWriteOnly = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            //faz uma busca na base de dados pelo código do objeto
            var buscarPessoaInscEstadual = repositorioWriteOnly.BuscarPorId(idPessoaInscEstadual);

            //executa a exclusão na base de dados
            repositorioWriteOnly.Deletar(buscarPessoaInscEstadual);

            //confirma a exclusão na base de dados
            repositorioWriteOnly.Commit();
        }

        /// <summary>
        /// Metodo responsavel por incluir uma pessoaInscEstadual
        /// </summary>
        /// <param name="idPessoaFisica">codigo da pessoa fisica atrelado a pessoa inscricao estadual</param>
        /// <param name="inscEst">value object inscricao estadual atrelado a pessoa inscricao estadual</param>
        /// <param name="idEnderecoPessoa">codigo da pessoa endereco atrelado a pessoa inscricao estadual</param>
        /// <param name="pessoaInscEstadualAtiva">se dados estão ativos</param>
        public void IncluirIE(long idPessoaFisica,
                              InscricaoEstadual inscEst,
                              long idEnderecoPessoa,
                              bool pessoaInscEstadualAtiva)
        {
            //abre o contexto de inserção de dados
            var repositorioWriteOnly = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            //cria um novo objeto 
            var objPessoaFisicaInscEstadual = new PessoaFisicaInscEstadual(
                                                inscEst,
                                                idPessoaFisica,
                                                idEnderecoPessoa,
                                                pessoaInscEstadualAtiva);

            //chama o método que irá persistir os dados do objeto
            repositorioWriteOnly.Inserir(objPessoaFisicaInscEstadual);

            //confirma a inclusão no banco de dados
            repositorioWriteOnly.Commit();
        }
    }
}
