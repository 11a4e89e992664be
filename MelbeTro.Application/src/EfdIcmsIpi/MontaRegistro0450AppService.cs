using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Componente de Montagem do Registro 0450 do SPED FISCAL
    /// </summary>
    public class MontaRegistro0450AppService
    {
        /// <summary>
        /// Monta Registro de Observação
        /// </summary>
        /// <param name="listaRegistro">Lista de Registros 0450</param>
        /// <param name="codigoInfo">Código da Observação</param>
        /// <param name="descricaoInfo">Descrição ou Texto da Observação</param>
        public static List<Registro0450> MontaRegistro0450(List<Registro0450> listaRegistro, string codigoInfo, string descricaoInfo)
        {
            // The list starts empty on every call. The result holds just this one observation, and
            // the list passed in is neither read nor changed.
            List<Registro0450> listaRegistro0450 = new List<Registro0450>();
            Registro0450 registro0450 = new Registro0450();

            // The duplicate check runs against the new, empty list.
            if (listaRegistro0450.Where(c => c.CodInf == codigoInfo).ToList().Count == 0)
            {
                registro0450 = new Registro0450();

                registro0450.CodInf = codigoInfo;
                registro0450.Txt = descricaoInfo;
                listaRegistro0450.Add(registro0450);
            }

            return listaRegistro0450;
        }
    }
}
