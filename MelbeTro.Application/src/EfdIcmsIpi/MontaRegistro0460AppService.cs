/*
 * Returns a new one-item list of adjustment observation records. The list is created empty on each
 * call, so the duplicate check finds nothing and one record is always added. For example, code 12
 * gives CodObs "12" with the given text.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistro0460AppService
    {
        public static List<Registro0460> MontaRegistro0460(long codigoAjuste, string descricaoAjuste)
        {
            List<Registro0460> listaRegistro0460 = new List<Registro0460>();
            Registro0460 registro0460 = new Registro0460();

            if (listaRegistro0460.Where(aj => aj.CodObs == codigoAjuste.ToString()).ToList().Count == 0)
            {
                registro0460 = new Registro0460();
                registro0460.CodObs = codigoAjuste.ToString();
                registro0460.Txt = descricaoAjuste;
                listaRegistro0460.Add(registro0460);
            }

            return listaRegistro0460;
        }
    }
}
