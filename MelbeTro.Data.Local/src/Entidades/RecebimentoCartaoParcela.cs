/*
 * Maps how much of a card receipt settles one instalment, with optional interest, fine, discount
 * and receipt link. Both the receipt and the instalment are referenced twice, by local int key and
 * by long id, and the constructor takes all four.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("RecebimentoCartaoParcela")]
    public class RecebimentoCartaoParcela
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? prc_id { get; set; }
        public decimal rcp_valor { get; set; }
        public decimal? rcp_valordesconto { get; set; }
        public decimal? rcp_valorjuros { get; set; }
        public decimal? rcp_valormulta { get; set; }
        public int? recebimentoCartaoId { get; set; }
        public long? rcc_id { get; set; }
        public int? ParcelaId { get; set; }
        public int? ReciboId { get; set; }
        [Indexed]
        public long? rcp_id { get; set; }

        public RecebimentoCartaoParcela()
        {
        }

        /// <summary>
        /// The four trailing arguments default to null, so a plain settlement records only the
        /// value and its links.
        /// </summary>
        public RecebimentoCartaoParcela(int? recebimentoCartaoId, int? ParcelaId, decimal rcp_valor, long? rcc_id, long? prc_id, decimal? rcp_valorjuros = null, decimal? rcp_valormulta = null, decimal? rcp_valordesconto = null, int? ReciboId = null)
        {
            this.recebimentoCartaoId = recebimentoCartaoId;
            this.ParcelaId = ParcelaId;
            this.rcp_valor = rcp_valor;
            this.rcc_id = rcc_id;
            this.prc_id = prc_id;
            this.rcp_valorjuros = rcp_valorjuros;
            this.rcp_valormulta = rcp_valormulta;
            this.rcp_valordesconto = rcp_valordesconto;
            this.ReciboId = ReciboId;
        }
    }
}
