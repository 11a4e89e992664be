/*
 * Maps one payment option of a quote to the table OrcamentoFormaPagamento. It is linked to its
 * quote through idOrcamento, orc_id and OrcamentoId, and the constructor sets only idOrcamento.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("OrcamentoFormaPagamento")]
    public class OrcamentoFormaPagamento
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? orf_id { get; set; }
        public int idOrcamento { get; set; }
        public int orf_numeroparcelas { get; set; }
        public string orf_observacoes { get; set; }
        public int orf_pagamento { get; set; }
        /// <summary>
        /// Newtonsoft.Json reads and writes this property under the JSON name
        /// orf_percentualdesconto, while the SQLite column keeps the property name
        /// orf_percdesconto.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("orf_percentualdesconto")]
        public decimal? orf_percdesconto { get; set; }
        public decimal? orf_valorfrete { get; set; }
        public decimal orf_valortotal { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long orc_id { get; set; }
        public long OrcamentoId { get; set; }

        public OrcamentoFormaPagamento()
        {
        }

        /// <summary>
        /// Stores the TipoPagamentoOrcamento argument as its int value. It does not set fpg_id,
        /// orc_id and OrcamentoId, which stay 0, or cpg_id and orf_id, which stay null.
        /// </summary>
        public OrcamentoFormaPagamento(int idOrcamento, MelbeTro.Data.Local.Enum.TipoPagamentoOrcamento orf_pagamento, decimal orf_valortotal, decimal? orf_valorfrete, decimal? orf_percdesconto, string orf_observacoes, int orf_numeroparcelas)
        {
            this.idOrcamento = idOrcamento;
            this.orf_pagamento = (int)orf_pagamento;
            this.orf_valortotal = orf_valortotal;
            this.orf_valorfrete = orf_valorfrete;
            this.orf_percdesconto = orf_percdesconto;
            this.orf_observacoes = orf_observacoes;
            this.orf_numeroparcelas = orf_numeroparcelas;
        }
    }
}
