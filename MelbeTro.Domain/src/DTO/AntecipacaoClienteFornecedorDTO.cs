/*
 * Plain carrier for one AntecipacaoClienteFornecedor entry. It holds person, payment-method and
 * condition ids, each with a text, plus gift-voucher fields. Only acf_id, acf_datalancamento,
 * acf_valor and acf_valepresente are non-nullable, so they read 0, DateTime.MinValue and false
 * when unset. The other ids and amounts stay null.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class AntecipacaoClienteFornecedorDTO
    {
        public long acf_id { get; set; }
        public long? ntf_id { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public long? fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public decimal acf_valor { get; set; }
        public decimal? anm_valor { get; set; }
        public bool acf_valepresente { get; set; }
        public string acf_nomepresenteado { get; set; }
        public decimal? SaldoAntecipacao { get; set; }
        public decimal? ValorUtilizado { get; set; }
        public string acf_codigovalepresente { get; set; }
        public string acf_observacao { get; set; }
    }
}
