/*
 * Links items to a NfeCteReferenciada row through NfeCteReferenciadaId and records nfi_id,
 * nfi_id_origem, nfi_id_devolucao and NotaFiscalItemId; SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfeCteReferenciadaItem")]
    public class NfeCteReferenciadaItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? ntf_id { get; set; }
        public long? nfi_id { get; set; }
        public long? nfi_id_origem { get; set; }
        public long NfeCteReferenciadaId { get; set; }
        public long nfi_id_devolucao { get; set; }
        public long NotaFiscalItemId { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfeCteReferenciadaItem()
        {
        }

        /// <summary>
        /// ntf_id is not an argument, so it stays null; nfi_id_origem is required here even though
        /// its column is nullable.
        /// </summary>
        public NfeCteReferenciadaItem(long? nfi_id, long NfeCteReferenciadaId, long nfi_id_devolucao, long nfi_id_origem, long NotaFiscalItemId)
        {
            this.nfi_id = nfi_id;
            this.NfeCteReferenciadaId = NfeCteReferenciadaId;
            this.nfi_id_devolucao = nfi_id_devolucao;
            this.nfi_id_origem = nfi_id_origem;
            this.NotaFiscalItemId = NotaFiscalItemId;
        }
    }
}
