/*
 * Repository for PessoaFisicaInscEstadual entities; the constructor forwards the MelbeTroContext
 * to RepositoryBase without any additions.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaFisicaInscEstadualRepository : RepositoryBase<PessoaFisicaInscEstadual>
    {
        public PessoaFisicaInscEstadualRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
