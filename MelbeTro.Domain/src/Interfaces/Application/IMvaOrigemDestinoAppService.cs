/*
 * Declares listing MvaOrigemDestino entries by local and codigoNcm, adding one from dynamic input,
 * and deleting them by codigoNcm.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IMvaOrigemDestinoAppService
    {
        IQueryable<MvaOrigemDestino> ListarMvaOrigemDestinoPorNcm(long codigoLocal, long codigoNcm);
        MvaOrigemDestino Incluir(dynamic mvaOrigemDestino);
        void ExcluirPorNcm(long codigoNcm);
    }
}
