/*
 * Maps a quote to the table Orcamento, with dates, number, notes, ven_id and two customer
 * references, ClienteId and cli_id, both long? here.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Orcamento")]
    public class Orcamento
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? ClienteId { get; set; }
        public long? cli_id { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public DateTime orc_datavalidade { get; set; }
        [Indexed]
        public long orc_id { get; set; }
        public string orc_numero { get; set; }
        public string orc_observacao { get; set; }
        public string orc_responsavelorcamento { get; set; }
        public long ven_id { get; set; }

        public Orcamento()
        {
        }

        /// <summary>
        /// Leaves Id for SQLite and orc_id at 0, so the indexed orc_id must be assigned after
        /// construction if lookups rely on it. ClienteId comes first and cli_id last, both long?,
        /// so swapping them still compiles.
        /// </summary>
        public Orcamento(long? ClienteId, long ven_id, DateTime orc_datainclusao, DateTime orc_datavalidade, string orc_observacao, string orc_responsavelorcamento, string orc_numero, long? cli_id)
        {
            this.ClienteId = ClienteId;
            this.ven_id = ven_id;
            this.orc_datainclusao = orc_datainclusao;
            this.orc_datavalidade = orc_datavalidade;
            this.orc_observacao = orc_observacao;
            this.orc_responsavelorcamento = orc_responsavelorcamento;
            this.orc_numero = orc_numero;
            this.cli_id = cli_id;
        }
    }
}
