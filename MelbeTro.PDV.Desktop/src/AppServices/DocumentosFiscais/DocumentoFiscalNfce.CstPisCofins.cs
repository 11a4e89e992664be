/*
 * Translates a two-digit code string into its paired code from a fixed table: codes 01–09 and 49
 * map into the 50–75 and 98 group, most of those map back, and 99 stays the same.
 */
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Grapevine;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// This is a pure static lookup with no shared state. Any input not listed returns an empty
        /// string, and that includes a null input.
        /// </summary>
        private static string retornaCstPisCofins(string cstPisCofins)
        {
            // The empty string is returned for any code without a case, because the default branch
            // never changes it.
            string ret = "";

            switch (cstPisCofins)
            {
                // Codes 01, 02 and 03 all become 50. Case 50 returns 01, so a round trip turns 02
                // or 03 into 01.
                case "01":
                case "02":
                case "03":
                    ret = "50";
                    break;
                // Codes 04 and 06 both become 73. Case 73 returns 06, so a round trip turns 04
                // into 06.
                case "04":
                case "06":
                    ret = "73";
                    break;
                case "05":
                    ret = "75";
                    break;
                case "07":
                    ret = "71";
                    break;
                case "08":
                    ret = "74";
                    break;
                case "09":
                    ret = "72";
                    break;
                case "49":
                    ret = "98";
                    break;
                // Codes 50–56 and 60–67 all collapse to 01. Codes 57–59 have no case and yield an
                // empty string.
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
                    ret = "01";
                    break;
                case "70":
                case "73":
                    ret = "06";
                    break;
                case "71":
                    ret = "07";
                    break;
                case "72":
                    ret = "09";
                    break;
                case "74":
                    ret = "08";
                    break;
                case "75":
                    ret = "05";
                    break;
                case "98":
                    ret = "49";
                    break;
                // Code 99 is the only one that maps to itself.
                case "99":
                    ret = "99";
                    break;
                // A null input matches no case and lands here, so it also returns an empty string.
                default:
                    break;
            }

            return ret;
        }
    }
}
