/*
 * Turns each item of the dynamic difal sequence into an E300 DTO for that item's state and the
 * given period. It fills the DTO's E310 list through MontaRegistroE310, appends each DTO to the
 * caller's list and returns that list.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroE300AppService
        {
        public static List<RegistroE300DTO> MontaRegistroE300(List<RegistroE300DTO> listaRegistroE300, dynamic difal, DateTime dataInicial, DateTime dataFinal)
            {
            foreach (var apuradifal in difal)
                {
                RegistroE300DTO registroE300Dto = new RegistroE300DTO();
                RegistroE300 regE300 = new RegistroE300();
                regE300.Uf = apuradifal.dif_uf;
                regE300.DtIni = dataInicial;
                regE300.DtFin = dataFinal;

                List<RegistroE310> listaRegistroE310 = new List<RegistroE310>();

                registroE300Dto.regE300 = regE300;

                // The DTO's own regE310 list is passed, so each DTO receives one E310 built from
                // the same difal item.
                MontaRegistroE310AppService.MontaRegistroE310(registroE300Dto.regE310, apuradifal);

                listaRegistroE300.Add(registroE300Dto);
                }
            return listaRegistroE300;
            }
        }
}
