/*
 * Records a user action and reports success as a bool.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAcaoUsuarioService
    {
        #region Metodos

        bool Incluir(AcaoUsuario dados);

        #endregion
    }
}
