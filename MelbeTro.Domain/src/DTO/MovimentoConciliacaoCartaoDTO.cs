/*
 * A flat row that joins bce_ settings, bnd_ and ban_ data, ctc_ account fields and one rcc_ entry,
 * so a single object carries everything one listing line needs.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class MovimentoConciliacaoCartaoDTO
    {
        public long bce_id { get; set; }
        public int bnd_id { get; set; }
        public string ban_id { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public string ban_descricao { get; set; }
        public long ctc_id { get; set; }
        public string ctc_numeroconta { get; set; }
        public string ctc_numeroagencia { get; set; }
        /// <summary>
        /// fpg_tipopagamento is a bare int. Nothing here chooses between bce_taxapadraodebito and
        /// bce_taxapadraocredito from it.
        /// </summary>
        public int fpg_tipopagamento { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        public long rcc_id { get; set; }
        public DateTime rcc_datalancamento { get; set; }
        public DateTime rcc_previsaorecebimento { get; set; }
        public string rcc_nsu { get; set; }
        public decimal rcc_valor { get; set; }
        /// <summary>
        /// ntf_numero is nullable, so an rcc_ entry can exist without one.
        /// </summary>
        public long? ntf_numero { get; set; }
        public int rcc_parcelarecebimento { get; set; }
        public string ser_serie { get; set; }
        /// <summary>
        /// numeroParcelas sits beside rcc_parcelarecebimento, and nothing here checks that one fits
        /// within the other.
        /// </summary>
        public int numeroParcelas { get; set; }
    }
}
