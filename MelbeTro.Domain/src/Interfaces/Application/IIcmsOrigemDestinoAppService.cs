/*
 * Maintains IcmsOrigemDestino records tied to an icm_id. Create and edit take dynamic objects, and
 * RetornaICMSOrigemDestino picks one record for a ufOrigem and ufDestino pair.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IIcmsOrigemDestinoAppService
    {
        IQueryable<IcmsOrigemDestino> Listar(string filtro = null);

        /// <summary>
        /// Unlike ListarOrigemDestinoIcms, this lookup also takes codigoLocal.
        /// </summary>
        IQueryable<IcmsOrigemDestino> BuscarOrigemDestinoIcms(long codigoLocal, long icm_id);

        IcmsOrigemDestino Incluir(long icm_id, dynamic icmsOrigemDestinoObject);

        IcmsOrigemDestino Editar(dynamic icmsOrigemDestinoObject);

        bool Excluir(long codigoIcmsOrigemDestino);

        IcmsOrigemDestino RetornaICMSOrigemDestino(long icm_id, string ufOrigem, string ufDestino);

        IQueryable<IcmsOrigemDestino> ListarOrigemDestinoIcms(long icm_id);

    }
}
