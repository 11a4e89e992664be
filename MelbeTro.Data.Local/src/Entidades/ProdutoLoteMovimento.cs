/*
 * Maps one quantity movement against lot prl_id, optionally tied to a local invoice item. The
 * constructor sets every column except the generated Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoLoteMovimento")]
    public class ProdutoLoteMovimento
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public long prl_id { get; set; }
        public decimal plm_qtde { get; set; }
        /// <summary>
        /// Stored as a plain int, so any value is accepted.
        /// </summary>
        public int plm_tipomovimento { get; set; }

        public ProdutoLoteMovimento()
        {
        }

        public ProdutoLoteMovimento(int? NotaFiscalItemId, long prl_id, decimal plm_qtde, int plm_tipomovimento)
        {
            this.NotaFiscalItemId = NotaFiscalItemId;
            this.prl_id = prl_id;
            this.plm_qtde = plm_qtde;
            this.plm_tipomovimento = plm_tipomovimento;
        }
    }
}
