/*
 * Maps one instalment row: number, value, due, forecast and extension dates, barcode, status and
 * reversal flag. It links to its parent by the local ContaPagarReceberId and by optional long ids.
 * The constructor copies every field except the local Id and prc_valorquitadoparcial, and it
 * converts the status enum to the int that the table stores.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Parcela")]
    public class Parcela
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// Holds the parent's local int key, while cpr_id holds a long id; the two are set
        /// independently.
        /// </summary>
        public int? ContaPagarReceberId { get; set; }
        public long? bol_id { get; set; }
        public long? cpg_id { get; set; }
        public long? cpr_id { get; set; }
        public long? fpg_id { get; set; }
        public string prc_codigobarras { get; set; }
        public DateTime? prc_dataprevisao { get; set; }
        public DateTime? prc_dataprorrogacao { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public bool prc_estornado { get; set; }
        [Indexed]
        public long? prc_id { get; set; }
        public int prc_numeroparcela { get; set; }
        /// <summary>
        /// An int column. The constructor casts a StatusParcela value into it, so reading it back
        /// as that enum needs the reverse cast.
        /// </summary>
        public int prc_status { get; set; }
        public decimal prc_valor { get; set; }
        /// <summary>
        /// Nullable and never set by the constructor, so new instalments start with no partial
        /// payment recorded.
        /// </summary>
        public decimal? prc_valorquitadoparcial { get; set; }

        public Parcela()
        {
        }

        public Parcela(long? prc_id, long? cpr_id, long? bol_id, int prc_numeroparcela, decimal prc_valor, DateTime prc_datavencimento, DateTime? prc_dataprevisao, DateTime? prc_dataprorrogacao, string prc_codigobarras, int? ContaPagarReceberId, MelbeTro.Data.Local.Enum.StatusParcela prc_status, bool prc_estornado, long? fpg_id, long? cpg_id)
        {
            this.prc_id = prc_id;
            this.cpr_id = cpr_id;
            this.bol_id = bol_id;
            this.prc_numeroparcela = prc_numeroparcela;
            this.prc_valor = prc_valor;
            this.prc_datavencimento = prc_datavencimento;
            this.prc_dataprevisao = prc_dataprevisao;
            this.prc_dataprorrogacao = prc_dataprorrogacao;
            this.prc_codigobarras = prc_codigobarras;
            this.ContaPagarReceberId = ContaPagarReceberId;
            this.prc_status = (int)prc_status;
            this.prc_estornado = prc_estornado;
            this.fpg_id = fpg_id;
            this.cpg_id = cpg_id;
        }
    }
}
