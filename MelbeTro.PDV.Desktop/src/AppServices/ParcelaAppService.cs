/*
 * Builds a Parcela from a dynamically typed input and a boleto code, converting each field with
 * Convert, and passes it to the parcel repository.
 */
using MelbeTro.Data.Local.Entidades;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{

    public partial class ParcelaAppService
    {
        /// <summary>
        /// Members of dadosParcelas are bound at runtime, so a missing field name throws instead of
        /// failing to compile.
        /// </summary>
        public bool IncluirParcelaBoleto(dynamic dadosParcelas, long? codigoBoleto)
        {
            Parcela parcela = new Parcela
            {
                bol_id = codigoBoleto,
                prc_dataprevisao = Convert.ToDateTime(dadosParcelas.prc_dataprevisao),
                prc_dataprorrogacao = Convert.ToDateTime(dadosParcelas.prc_dataprorrogacao),
                prc_datavencimento = Convert.ToDateTime(dadosParcelas.prc_datavencimento),
                prc_numeroparcela = Convert.ToInt32(dadosParcelas.prc_numeroparcela),
                prc_valor = Convert.ToDecimal(dadosParcelas.prc_valor),
                cpr_id = 0
            };

            _repositorioParcela.Incluir(parcela);

            // Conversion or repository errors surface as exceptions, so the method never returns
            // false.
            return true;
        }
    }
}
