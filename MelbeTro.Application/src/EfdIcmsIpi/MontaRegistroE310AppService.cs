/*
 * Creates one E310 record from a difal item, appends it to the list passed in and returns that
 * list. The shown caller passes an E300 DTO's own list.
 */
using System.Collections.Generic;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroE310AppService
        {
        public static List<RegistroE310> MontaRegistroE310(List<RegistroE310> listaRegistroE310, dynamic apuradifal)
            {
            RegistroE300DTO registroE300Dto = new RegistroE300DTO();
            // Total debits, previous balance and amount to collect all take the same
            // dif_valordifal value.
            RegistroE310 regE310 = new RegistroE310
                {
                VlTotDebitosDifal = apuradifal.dif_valordifal,
                VlSldDevAntDifal = apuradifal.dif_valordifal,
                VlRecol = apuradifal.dif_valordifal
                };

            listaRegistroE310.Add(regE310);

            registroE300Dto.regE310.Add(regE310);

            return listaRegistroE310;
            }
        }
}
