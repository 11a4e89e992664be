/*
 * Groups one card-brand setting with its account, bank and default rates, its installment rate
 * bands and its detailed receipts. The constructor starts both lists empty, so loops and Add calls
 * work at once.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ConciliacaoCartaoDTO
    {
        public ConciliacaoCartaoDTO()
        {
            // The two assignments are independent, so their order does not matter.
            ConciliacaoCartaoDetalhamento = new List<ConciliacaoCartaoDetalhamentoDTO>();
            DadosTaxaCartaoCreditoParcela = new List<DadosTaxaCartaoCreditoParcelaDTO>();
        }
        public long bce_id { get; set; }
        public int bnd_id { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        public long ctc_id { get; set; }
        public string ctc_numeroconta { get; set; }
        public string ctc_numeroagencia { get; set; }
        /// <summary>
        /// An int payment type code, stored as given; the class does not choose between the debit
        /// and credit rates.
        /// </summary>
        public int fpg_tipopagamento { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        /// <summary>
        /// Each band gives a rate for an inclusive-looking min and max installment count, but
        /// nothing here checks that bands do not overlap or that min ≤ max.
        /// </summary>
        public List<DadosTaxaCartaoCreditoParcelaDTO> DadosTaxaCartaoCreditoParcela { get; set; }
        public List<ConciliacaoCartaoDetalhamentoDTO> ConciliacaoCartaoDetalhamento { get; set; }
    }
}
