/*
 * Repository for LogradouroCidade entities; the constructor hands the MelbeTroContext straight to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class LogradouroCidadeRepository : RepositoryBase<LogradouroCidade>
    {
        public LogradouroCidadeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
