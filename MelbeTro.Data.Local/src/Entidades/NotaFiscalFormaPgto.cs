/*
 * Stores one payment line of an invoice, linked by NotaFiscalId and by an optional IntegraPagtoId.
 * Each row carries fpg_id and cpg_id with their description texts copied in, the nfp_valor amount,
 * an optional nfp_valortroco, a voucher code, an nfp_id and a chq_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NotaFiscalFormaPgto")]
    public class NotaFiscalFormaPgto
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? IntegraPagtoId { get; set; }
        public int? NotaFiscalId { get; set; }
        public string cpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string fpg_descricao { get; set; }
        /// <summary>
        /// fpg_id and nfp_valor are required; cpg_id and nfp_valortroco may be null.
        /// </summary>
        public long fpg_id { get; set; }
        public decimal nfp_valor { get; set; }
        public decimal? nfp_valortroco { get; set; }
        public string codigoValePresente { get; set; }
        public long? nfp_id { get; set; }
        public long? chq_id { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NotaFiscalFormaPgto()
        {
        }

        /// <summary>
        /// The argument order differs from the property order: the descriptions follow nfp_valor,
        /// and nfp_valortroco comes last. Id stays null so that SQLite can assign it on insert.
        /// </summary>
        public NotaFiscalFormaPgto(int? NotaFiscalId, long fpg_id, long? cpg_id, decimal nfp_valor, string fpg_descricao, string cpg_descricao, string codigoValePresente, int? IntegraPagtoId, long? nfp_id, long? chq_id, decimal? nfp_valortroco)
        {
            this.NotaFiscalId = NotaFiscalId;
            this.fpg_id = fpg_id;
            this.cpg_id = cpg_id;
            this.nfp_valor = nfp_valor;
            this.fpg_descricao = fpg_descricao;
            this.cpg_descricao = cpg_descricao;
            this.codigoValePresente = codigoValePresente;
            this.IntegraPagtoId = IntegraPagtoId;
            this.nfp_id = nfp_id;
            this.chq_id = chq_id;
            this.nfp_valortroco = nfp_valortroco;
        }
    }
}
