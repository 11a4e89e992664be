/*
 * Declares occupation records for a natural person, each keyed to idCbo and a principal flag, with
 * lookup, create, edit and delete.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaOcupacaoAppService
    {
        PessoaOcupacao Buscar(long idPessoaFisica);
        PessoaOcupacao Incluir(long idPessoaFisica, int idCbo, bool ocupacaoPrincipal);
        PessoaOcupacao Editar(long idPessoaOcupacao, long idPessoaFisica, int idCbo, bool ocupacaoPrincipal);
        void Excluir(long idPessoaOcupacao);
    }
}
