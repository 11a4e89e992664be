/*
 * Describes a payment method: default discount, boleto and booklet flags, remittance file name and
 * extension, an optional ContaCorrente, a TipoPagamento wrapper, a DefinicaoBoleto and a
 * CondicaoPagamento list.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class FormaPagamento
    {
        public long fpg_id { get; set; }

        public decimal? fpg_descontopadrao { get; set; }

        public long? loc_id { get; set; }

        public string fpg_descricao { get; set; }

        public bool fpg_emiteboleto { get; set; }

        public bool fpg_imprimecarne { get; set; }

        public bool fpg_ativo { get; set; }

        public string dbl_nomearquivoremessa { get; set; }

        public string dbl_extensaoarquivoremessa { get; set; }

        public ContaCorrente ctc { get; set; }

        public TipoPagamento fpg_tipopagamento { get; set; }

        public DefinicaoBoleto definicaoBoletos { get; set; }

        /// <summary>
        /// CondicaoPagamento holds a FormaPagamento list too, so instances linked both ways form a
        /// cycle.
        /// </summary>
        public List<CondicaoPagamento> condicoesPagamento { get; set; }
    }

    public class TipoPagamento
    {
        public int key { get; set; }
    }
}
