/*
 * Maps one advance-payment row to the SQLite table AntecipacaoClienteFornecedor. The class has no
 * constructor, so callers fill it with an object initializer and sqlite-net reads rows through the
 * implicit parameterless one.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("AntecipacaoClienteFornecedor")]
    public class AntecipacaoClienteFornecedor
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string acf_codigovalepresente { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public DateTime? acf_datavalidade { get; set; }
        public int acf_entradasaida { get; set; }
        public bool? acf_estornado { get; set; }
        /// <summary>
        /// Indexed, so rows can be found by acf_id without a full scan. It is separate from the
        /// auto-increment Id and may be null.
        /// </summary>
        [Indexed]
        public long? acf_id { get; set; }
        public string acf_nomepresenteado { get; set; }
        public string acf_observacao { get; set; }
        public bool acf_valepresente { get; set; }
        public decimal acf_valor { get; set; }
        public long? cpg_id { get; set; }
        public long? ctc_id { get; set; }
        public long? ctg_id { get; set; }
        public long? fpg_id { get; set; }
        public long? loc_id { get; set; }
        public long? ntf_id { get; set; }
        public long? pes_id { get; set; }
    }
}
