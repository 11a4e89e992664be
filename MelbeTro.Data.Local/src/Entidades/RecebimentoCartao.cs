/*
 * Maps one card receipt row: instalment number, value, NSU, expected and launch dates and a
 * reconciliation flag. The row carries links through loc_id, bce_id, fpg_id, cpg_id,
 * controleCaixaId, an invoice and its payment line, and an acquirer. Several links appear twice,
 * as a local int key (NotaFiscalId, AdquirenteCartaoId) and as a long id (ntf_id, adq_id). The
 * constructor copies all of them as given.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("RecebimentoCartao")]
    public class RecebimentoCartao
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// The local int key of the invoice row, set alongside the long ntf_id. Both are stored
        /// exactly as passed.
        /// </summary>
        public int? NotaFiscalId { get; set; }
        public long? adq_id { get; set; }
        public long bce_id { get; set; }
        public long? cpg_id { get; set; }
        public long? fpg_id { get; set; }
        public long loc_id { get; set; }
        public long? nfp_id { get; set; }
        public long? notaFiscalFormaPgtoId { get; set; }
        public long? ntf_id { get; set; }
        public bool rcc_conciliado { get; set; }
        public DateTime? rcc_datalancamento { get; set; }
        [Indexed]
        public long? rcc_id { get; set; }
        public string rcc_nsu { get; set; }
        public int rcc_parcelarecebimento { get; set; }
        public DateTime? rcc_previsaorecebimento { get; set; }
        public decimal rcc_valor { get; set; }
        public long? controleCaixaId { get; set; }
        public int? AdquirenteCartaoId { get; set; }

        public RecebimentoCartao()
        {
        }

        /// <summary>
        /// The last three parameters default to null. A call with only the first fifteen arguments
        /// therefore leaves the launch date and both acquirer links empty.
        /// </summary>
        public RecebimentoCartao(long? rcc_id, long loc_id, long? ntf_id, int? NotaFiscalId, long bce_id, int rcc_parcelarecebimento, decimal rcc_valor, string rcc_nsu, DateTime? rcc_previsaorecebimento, bool rcc_conciliado, long? nfp_id, long? notaFiscalFormaPgtoId, long? controleCaixaId, long? fpg_id, long? cpg_id, DateTime? rcc_datalancamento = null, long? adq_id = null, int? AdquirenteCartaoId = null)
        {
            this.rcc_id = rcc_id;
            this.loc_id = loc_id;
            this.ntf_id = ntf_id;
            this.NotaFiscalId = NotaFiscalId;
            this.bce_id = bce_id;
            this.rcc_parcelarecebimento = rcc_parcelarecebimento;
            this.rcc_valor = rcc_valor;
            this.rcc_nsu = rcc_nsu;
            this.rcc_previsaorecebimento = rcc_previsaorecebimento;
            this.rcc_conciliado = rcc_conciliado;
            this.nfp_id = nfp_id;
            this.notaFiscalFormaPgtoId = notaFiscalFormaPgtoId;
            this.controleCaixaId = controleCaixaId;
            this.fpg_id = fpg_id;
            this.cpg_id = cpg_id;
            this.rcc_datalancamento = rcc_datalancamento;
            this.adq_id = adq_id;
            this.AdquirenteCartaoId = AdquirenteCartaoId;
        }
    }
}
