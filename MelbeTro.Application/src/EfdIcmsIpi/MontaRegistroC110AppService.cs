/*
 * Adds one RegistroC110 entry for an information code to the caller's list, but only when no entry
 * with that code is present yet, so repeated calls for the same code leave a single entry. The new
 * entry gets a fixed complement text and is also passed to MontaRegistro0450AppService; the same
 * list instance is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC110AppService
    {
        public static List<RegistroC110DTO> MontaRegistroC110(List<RegistroC110DTO> listaRegistroC110, int codigoInf)
        {
            List<MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0.Registro0450> lista0450 = new List<MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0.Registro0450>();
            // Codes are compared as strings, so a codigoInf of 5 matches an existing CodInf "5"
            // but not "05".
            if (listaRegistroC110.Where(o => o.regC110.CodInf == (codigoInf).ToString()).ToList().Count == 0)
            {
                
                RegistroC110 objeto = new RegistroC110();
                objeto.CodInf = codigoInf.ToString();
                objeto.TxtCompl = "DEVOLUCAO DE VENDAS";

                // Montando registro 0450
                MontaRegistro0450AppService.MontaRegistro0450(lista0450, codigoInf.ToString(), objeto.TxtCompl);

                RegistroC110DTO registroC110DTO = new RegistroC110DTO();
                registroC110DTO.regC110 = objeto;
                listaRegistroC110.Add(registroC110DTO);
            }

            return listaRegistroC110;
        }
    }
}
