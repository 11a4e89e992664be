/*
 * Looks up an NF-e return code entry by its numeric code.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICodigoRetornoNfeAppService
    {
        #region Métodos

        CodigoRetornoNfe BuscarCodigoRetornoNfe(int codigoRetorno);

        #endregion
    }
}
