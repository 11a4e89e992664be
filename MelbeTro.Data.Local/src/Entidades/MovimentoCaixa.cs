/*
 * Stores one cash movement per row: the ctx_id and usu_id it belongs to, the amount and the
 * timestamp, plus optional links to an invoice, an installment, a payment form, a receipt or a
 * voucher. Rows are normally built with the long constructor, which turns its two enum arguments
 * into int columns, and SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("MovimentoCaixa")]
    public class MovimentoCaixa
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? cpg_id { get; set; }
        public long? ctc_iddestinotransferencia { get; set; }
        public long? ctg_id { get; set; }
        public long ctx_id { get; set; }
        public long? fpg_id { get; set; }
        public long? id_valepresente { get; set; }
        public long? mcc_id { get; set; }
        public DateTime mvx_datahoramovimento { get; set; }
        public bool mvx_estornado { get; set; }
        public string mvx_observacao { get; set; }
        /// <summary>
        /// Operation and type are stored as ints, so reading them back needs a cast to whichever
        /// enum the caller uses.
        /// </summary>
        public int mvx_operacaomovimento { get; set; }
        public int mvx_tipomovimento { get; set; }
        public decimal? mvx_valordesconto { get; set; }
        public decimal? mvx_valorjuros { get; set; }
        public decimal mvx_valormovimento { get; set; }
        public decimal? mvx_valormulta { get; set; }
        public long? notaFiscalId { get; set; }
        public long? ntf_id { get; set; }
        public long? parcelaId { get; set; }
        public long? prc_id { get; set; }
        public long usu_id { get; set; }
        public int? ReciboId { get; set; }

        /// <summary>
        /// The nested Operacao enum holds ENTRADA as 4 and SAIDA as 5; the constructor takes its
        /// own enum types instead and stores their int values.
        /// </summary>
        public enum Operacao
        {
            ENTRADA = 4,
            SAIDA = 5
        }

        public enum TipoMovimento
        {
            OUTROS = 1
        }

        /// <summary>
        /// sqlite-net needs this parameterless constructor to build objects from rows it reads.
        /// </summary>
        public MovimentoCaixa()
        {
        }

        /// <summary>
        /// Twelve required arguments come first; the rest default to null, and estornado defaults
        /// to false. Two arguments go to differently named properties:
        /// contaGerencialIdRecebimentoParcela fills ctg_id and RcbId fills ReciboId.
        /// </summary>
        public MovimentoCaixa(long usu_id, long ctx_id, MelbeTro.Data.Local.Enum.TipoMovimentoCaixa tipoMovimento, MelbeTro.Data.Local.Enum.OperacaoMovimentoCaixa operacaoMovimento, decimal mvx_valormovimento, long? ntf_id, long? prc_id, DateTime mvx_datahoramovimento, long? parcelaId, long? notaFiscalId, long? fpg_id, long? cpg_id, bool estornado = false, decimal? valorDesconto = null, decimal? valorJuros = null, decimal? valorMulta = null, long? mcc_id = null, string observacao = null, long? contaGerencialIdRecebimentoParcela = null, long? ctc_iddestinotransferencia = null, long? id_valepresente = null, int? RcbId = null)
        {
            this.usu_id = usu_id;
            this.ctx_id = ctx_id;
            // The casts store each enum member's underlying number, so renumbering those members
            // changes the meaning of rows already saved.
            this.mvx_tipomovimento = (int)tipoMovimento;
            this.mvx_operacaomovimento = (int)operacaoMovimento;
            this.mvx_valormovimento = mvx_valormovimento;
            this.ntf_id = ntf_id;
            this.prc_id = prc_id;
            this.mvx_datahoramovimento = mvx_datahoramovimento;
            this.parcelaId = parcelaId;
            this.notaFiscalId = notaFiscalId;
            this.fpg_id = fpg_id;
            this.cpg_id = cpg_id;
            this.mvx_estornado = estornado;
            this.mvx_valordesconto = valorDesconto;
            this.mvx_valorjuros = valorJuros;
            this.mvx_valormulta = valorMulta;
            this.mcc_id = mcc_id;
            this.mvx_observacao = observacao;
            this.ctg_id = contaGerencialIdRecebimentoParcela;
            this.ctc_iddestinotransferencia = ctc_iddestinotransferencia;
            this.id_valepresente = id_valepresente;
            this.ReciboId = RcbId;
        }
    }
}
