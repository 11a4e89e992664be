using MelbeTro.Data.Context;
using System;

namespace MelbeTro.Data.UoW
{
    /// <summary>
    /// One context with a transaction begun at once: repositories built on contexto save into it,
    /// and Commit or Rollback ends it.
    /// </summary>
    public class UnitOfWork : IDisposable
    {
        public MelbeTroContext contexto { get; private set; }

        public UnitOfWork()
        {
            contexto = new MelbeTroContext();
            contexto.BeginTransaction();
        }

        public void Commit()
        {
            contexto.Commit();
        }

        public void Rollback()
        {
            contexto.Rollback();
        }

        public void Dispose()
        {
            contexto.Dispose();
        }
    }
}
