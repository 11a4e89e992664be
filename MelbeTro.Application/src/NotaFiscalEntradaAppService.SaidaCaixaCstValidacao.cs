/*
 * Records cash outflows for incoming invoices and converts tax situation codes.
 * RegistrarSaidaCaixa fills a current-account movement record and hands it to
 * MovimentoContaCorrenteAppService.RegistrarSaida. retornaCstPisCofins is a pure lookup that
 * returns a paired code for a given code, or an empty string when the code is not listed.
 * ValidarNfe turns a base-64 payload into XML text and passes it to RetornaNfe.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Helpers;
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Text;
using MovimentoContaCorrente = MelbeTro.Domain.DTO.API.MovimentoContaCorrente;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        /// <summary>
        /// Posts one outflow for an invoice against the given current account. The parcel and
        /// management account are optional, and the complement text falls back to a cash-sale
        /// description.
        /// </summary>
        private void RegistrarSaidaCaixa(long codigoLocal, long codigoNotaFiscal, long numeroNFe, long codigoContaCorrente, long codigoPessoa, decimal valorSaida, long? codigoContaGerencial, string complemento = null, long? codigoParcela = null)
        {
            var movimentoDTO = new MovimentoContaCorrente
            {
                ctc_id = codigoContaCorrente,
                ctg_id = codigoContaGerencial,
                tpd_id = null,
                pes_id = codigoPessoa,
                prc_id = codigoParcela,
                mcc_valor = valorSaida,
                mcc_valorjuros = null,
                mcc_valormulta = null,
                mcc_valordesconto = null,
                nfp_id = null,
                mcc_complemento = (string.IsNullOrEmpty(complemento) ? "Nota de Compra nº" + numeroNFe.ToString() + " - A Vista" : complemento),
                cpr_numerodocumento = Convert.ToString(numeroNFe),
                ntf_id = codigoNotaFiscal,
                mcc_transferencia = null,
                mcc_quitadoantecipacao = false,
                mcc_datahora = null,
                orc_id = null,
                anm_id = null
            };
            // A new service instance is built on every call, so nothing is kept between outflows.
            var movimentoService = new MovimentoContaCorrenteAppService(null);
            movimentoService.RegistrarSaida(codigoLocal, movimentoDTO);
        }

        /// <summary>
        /// Codes 01–09 and 49 map into the 50–98 range. Codes 50–67 and 70–75 map back into the low
        /// range, and 99 maps to itself. The pairs are not all reversible. For example, "02" gives
        /// "50", but "50" gives "01", and both "04" and "06" give "73".
        /// </summary>
        public static string retornaCstPisCofins(string cstPisCofins) {
                var cst = "";

                switch (cstPisCofins)
                {
                    case "01":
                    case "02":
                    case "03":
                        cst = "50";
                        break;
                    case "04":
                    case "06":
                        cst = "73";
                        break;
                    case "05":
                        cst = "75";
                        break;
                    case "07":
                        cst = "71";
                        break;
                    case "08":
                        cst = "74";
                        break;
                    case "09":
                        cst = "72";
                        break;
                    case "49":
                        cst = "98";
                        break;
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
                        cst = "01";
                        break;
                    case "70":
                    case "73":
                        cst = "06";
                        break;
                    case "71":
                        cst = "07";
                        break;
                    case "72":
                        cst = "09";
                        break;
                    case "74":
                        cst = "08";
                        break;
                    case "75":
                        cst = "05";
                        break;
                    case "99":
                        cst = "99";
                        break;
                    // A null or unlisted code falls through here, so the result stays "".
                    default:
                        break;
                }

                return cst;

            }

        /// <summary>
        /// Expects the XML as base-64 text. Input that is not valid base-64 makes
        /// Convert.FromBase64String throw a FormatException before any parsing happens.
        /// </summary>
        public NotaFiscalDTO ValidarNfe(string notaFiscal, long codigoLocal)
        {
            //decodifica o arquivo em FORMAT base-64
            byte[] data = System.Convert.FromBase64String(notaFiscal);

            //converte o arquivo em String
            var xml = System.Text.Encoding.UTF8.GetString(data);

            // The decoded XML text and the local code are passed on unchanged, and RetornaNfe
            // builds the returned DTO.
            return RetornaNfe(xml, codigoLocal);
        }
    }
}
