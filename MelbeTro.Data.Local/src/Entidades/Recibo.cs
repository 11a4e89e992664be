/*
 * Defines the local SQLite row for a receipt, with its number, date and time, a financial
 * description, and the ids of branch, terminal, series and user. Its rec_id is nullable, so a row
 * can exist before it has one.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Recibo")]
    public class Recibo
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ControleDocEletronicoId { get; set; }
        public long loc_id { get; set; }
        public long? pdv_id { get; set; }
        public DateTime rec_datahora { get; set; }
        public string rec_decricaofinanceiro { get; set; }
        public string rec_numero { get; set; }
        /// <summary>
        /// The electronic-document status and its control id are both nullable, so null means not
        /// yet recorded.
        /// </summary>
        public int? rec_statusdoceletronico { get; set; }
        public long? ser_id { get; set; }
        public long? usu_id { get; set; }
        public long? rec_id { get; set; }
    }
}
