using MelbeTro.Data.Context;
using System;
using System.Data.Entity.Infrastructure;

namespace MelbeTro.Data.UoW
{
    /// <summary>
    /// One context whose transaction begins at its first save: repositories built on contexto save into it,
    /// and Commit or Rollback ends it (later saves commit on their own). A unit that only reads holds no
    /// transaction open.
    /// </summary>
    public class UnitOfWork : IDisposable
    {
        public MelbeTroContext contexto { get; private set; }

        private bool encerrada;

        public UnitOfWork()
        {
            contexto = new MelbeTroContext();
            ((IObjectContextAdapter)contexto).ObjectContext.SavingChanges += (sender, e) =>
            {
                if (!encerrada)
                    contexto.BeginTransaction();
            };
        }

        public void Commit()
        {
            encerrada = true;
            if (contexto.Database.CurrentTransaction != null)
                contexto.Commit();
        }

        public void Rollback()
        {
            encerrada = true;
            if (contexto.Database.CurrentTransaction != null)
                contexto.Rollback();
        }

        public void Dispose()
        {
            contexto.Dispose();
        }
    }
}
