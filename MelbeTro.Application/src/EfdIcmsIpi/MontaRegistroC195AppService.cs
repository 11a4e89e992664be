/*
 * Adds a C195 entry for one observation to the caller's list, with C197 children built from the
 * given ICMS and ST values; an observation id already in the list adds nothing.
 */
using MelbeTro.Application.EfdIcmsIpi;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC195AppService
    {
        public static List<RegistroC195DTO> MontaRegistroC195(List<RegistroC195DTO> listaRegistroC195, dynamic dadosOdc,
            decimal? valorBcIcms, decimal? valorIcms, decimal? valorBcST, decimal valorIcmsST)
        {
            List<RegistroC197> listRegC197 = new List<RegistroC197>();
            if (listaRegistroC195.Where(aj => aj.regC195.CodObs == dadosOdc.odc_id.ToString()).ToList().Count == 0)
            {
                RegistroC195 regC195 = new RegistroC195()
                {
                    CodObs = dadosOdc.odc_id.ToString(),
                    TxtCompl = dadosOdc.odc_descricao,
                };

                // The C197 list starts empty, so the new C195 holds only the entries built in this
                // call.
                listRegC197 = MontaRegistroC197AppService.MontaRegistroC197(listRegC197, dadosOdc, valorBcIcms, valorIcms, valorBcST, valorIcmsST);

                RegistroC195DTO regC195DTO = new RegistroC195DTO();
                regC195DTO.regC195 = regC195;
                regC195DTO.regC197 = listRegC197;
                listaRegistroC195.Add(regC195DTO);
            }
            // Returns the same list that was passed in, with any new entry added to it.
            return listaRegistroC195;
        }
    }
}
