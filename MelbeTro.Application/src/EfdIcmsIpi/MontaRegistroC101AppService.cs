/*
 * Builds a new RegistroC101 from three given amounts: the origin amount goes to VlIcmsUfRem, the
 * destination amount to VlIcmsUfDest and the FCP amount to VlFcpUfDest.
 */
using System.Web;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Helpers;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC101AppService
    {
        public static RegistroC101 MontaRegistroC101(decimal valorUfOrigem, decimal valorUfDestino, decimal? valorFcpDestino)
        {
            RegistroC101 objeto = new RegistroC101();

            objeto.VlIcmsUfDest = valorUfDestino;
            objeto.VlIcmsUfRem = valorUfOrigem;
            // A null valorFcpDestino stays null here; no zero default is applied.
            objeto.VlFcpUfDest = valorFcpDestino;

            return objeto;
        }
    }
}
