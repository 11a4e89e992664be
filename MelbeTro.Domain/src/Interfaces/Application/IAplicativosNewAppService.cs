/*
 * Registers app data for a location and returns a device number, which is nullable on lookup.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAplicativosNewAppService
    {
        #region Metodos

        int Incluir(long codigoLocal, dynamic dados);

        int? NumeroDispositivo(long codigoLocal, string dispositivo, int aplicativo);

        #endregion
    }
}
