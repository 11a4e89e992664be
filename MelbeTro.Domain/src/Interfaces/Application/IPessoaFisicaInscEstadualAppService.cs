/*
 * Declares state-registration records for a natural person, each tied to one person address and an
 * active flag. Lookup, create, edit and delete all work by record id.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaFisicaInscEstadualAppService
    {
        PessoaFisicaInscEstadual Buscar(long idPessoaInscEstadual);
        PessoaFisicaInscEstadual Incluir(InscricaoEstadual inscricaoEstadualPessoa, long idPessoaFisica, long idEnderecoPessoa, bool pessoaInscEstadualAtiva);
        PessoaFisicaInscEstadual Editar(long idPessoaInscEstadual, InscricaoEstadual inscricaoEstadualPessoa, long idPessoaFisica, long idEnderecoPessoa, bool pessoaInscEstadualAtiva);
        void Excluir(long idPessoaInscEstadual);
    }
}
