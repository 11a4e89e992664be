/*
 * Translates a two-character code into its paired code with one static lookup that shares no
 * state, so callers can use it in any order.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so inputs such as "1" or " 01" fall through to the
        /// empty result.
        /// </summary>
        public static string retornaCstPisCofins(string cstPisCofins)
        {
            // Null, "98" and any unlisted code leave this empty string as the result, so callers
            // must check for it.
            string retorno = "";
            switch (cstPisCofins)
            {
                // Codes 01 to 09 and 49 map into the 50-and-above range; for example, "02" gives
                // "50".
                case "01":
                case "02":
                case "03":
                    retorno = "50";
                    break;
                case "04":
                case "06":
                    retorno = "73";
                    break;
                case "05":
                    retorno = "75";
                    break;
                case "07":
                    retorno = "71";
                    break;
                case "08":
                    retorno = "74";
                    break;
                case "09":
                    retorno = "72";
                    break;
                case "49":
                    retorno = "98";
                    break;
                // Most codes from 50 upward map back into the 01 to 09 range.
                case "50":
                case "51":
                case "52":
                case "53":
                case "54":
                case "55":
                case "56":
                case "60":
                case "61":
                case "62":
                case "63":
                case "64":
                case "65":
                case "66":
                case "67":
                    retorno = "01";
                    break;
                // This is not a strict inverse: "73" gives "06", but "06" gives "73".
                case "70":
                case "73":
                    retorno = "06";
                    break;
                case "71":
                    retorno = "07";
                    break;
                case "72":
                    retorno = "09";
                    break;
                case "74":
                    retorno = "08";
                    break;
                case "75":
                    retorno = "05";
                    break;
                // "99" is the only code returned unchanged.
                case "99":
                    retorno = "99";
                    break;
            }
            return retorno;
        }
    }
}
