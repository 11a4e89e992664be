/*
 * Groups a header with a PagarReceber value, a date and decimal totals with lists of
 * ParcelasQuitadas and FormasPgto. No member ties the totals to the list entries.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class PagamentoRecebimentoParcela
    {
        public Nullable<long> pes_id { get; set; }

        public long ctg_id { get; set; }

        /// <summary>
        /// cpr_pagarreceber uses the PagarReceber enum from MelbeTro.Domain.Enuns and holds its
        /// zero value when unset.
        /// </summary>
        public PagarReceber cpr_pagarreceber { get; set; }

        public DateTime dataPagamentoRecebimento { get; set; }

        /// <summary>
        /// The valorTotal fields are independent decimals, and nothing here sums them from
        /// parcelasQuitadas or formasPgto.
        /// </summary>
        public decimal valorTotalParcelas { get; set; }

        public decimal valorTotalPagoRecebido { get; set; }

        public decimal valorTotalMulta { get; set; }

        public decimal valorTotalDesconto { get; set; }

        public decimal valorTotalJuros { get; set; }

        public List<ParcelasQuitadas> parcelasQuitadas { get; set; }

        public List<FormasPgto> formasPgto { get; set; }

    }

    public class ParcelasQuitadas
    {
        public long prc_id { get; set; }

        public decimal valorParcela { get; set; }

        /// <summary>
        /// prc_status is a plain int defaulting to 0, and every amount in ParcelasQuitadas is a
        /// non-nullable decimal.
        /// </summary>
        public int prc_status { get; set; }

        public decimal valorPagoRecebido { get; set; }

        public decimal valorMulta { get; set; }

        public decimal valorDesconto { get; set; }

        public decimal valorJuros { get; set; }



    }

    /// <summary>
    /// fpg_id is required; ctc_id, cpg_id and bce_id are nullable, and cheques starts null.
    /// </summary>
    public class FormasPgto
    {
        public long fpg_id { get; set; }
        public long? ctc_id { get; set; }
        public long? cpg_id { get; set; }
        public decimal valorFormaPgto { get; set; }
        public decimal valorDescontoFormaPgto { get; set; }
        public decimal valorJurosFormaPgto { get; set; }
        public long? bce_id { get; set; }
        public string rcc_nsu { get; set; }
        public List<Cheques> cheques { get; set; }



    }

}
