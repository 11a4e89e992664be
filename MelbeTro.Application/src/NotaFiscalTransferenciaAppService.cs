using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {
        /// <summary>
        /// Shared by all operations of this instance.
        /// </summary>
        private MelbeTroContext _contexto;

        public NotaFiscalTransferenciaAppService(MelbeTroContext contexto = null)
        {
            // When no context is passed, a new MelbeTroContext is created here, so each instance
            // then holds its own session.
            _contexto = contexto ?? new MelbeTroContext();
        }
    }
}
