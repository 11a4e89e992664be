/*
 * Creates one E100 period record for each apuração row and copies that row's start and end dates
 * into it. Each record is wrapped in a DTO, and MontaRegistroE110 is called with the row, the
 * period string and that DTO. The DTO is then appended to the caller's list, which is returned.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using System.Collections.Generic;
using MelbeTro.Domain.DTO.SPED;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroE100AppService
    {
        public static List<RegistroE100DTO> MontaRegistroE100(List<RegistroE100DTO> listaRegistroE100Dto, dynamic apuracao, string mesano, dynamic spedFiscal)
        {
            // This E110 list is created once, outside the loop, and the same list is passed to
            // every MontaRegistroE110 call.
            List<RegistroE110> listaRegistroE110 = new List<RegistroE110>();

            foreach (var item in apuracao)
            {
                RegistroE100 regE100 = new RegistroE100();
                regE100.DT_INI = item.icm_datainicioapuracao;
                regE100.DT_FIN = item.icm_datafinalapuracao;

                RegistroE100DTO regE100Dto = new RegistroE100DTO();
                regE100Dto.regE100 = regE100;

                MontaRegistroE110AppService.MontaRegistroE110(listaRegistroE110, item, mesano, spedFiscal, regE100Dto);

                listaRegistroE100Dto.Add(regE100Dto);
            }

            return listaRegistroE100Dto;

        }
    }
}
