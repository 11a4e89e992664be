/*
 * SQLite-mapped ClienteTelefone row for one client phone number with extension, note, main flag
 * and WhatsApp flag. It is keyed locally by an auto-increment Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ClienteTelefone")]
    public class ClienteTelefone
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        public long? pes_id { get; set; }
        [Indexed]
        public long? psc_id { get; set; }
        public string psc_numero { get; set; }
        public string psc_observacao { get; set; }
        public bool psc_principal { get; set; }
        public string psc_ramal { get; set; }
        public int tpt_id { get; set; }
        /// <summary>
        /// Nullable, so an unknown WhatsApp status stays distinct from a false one.
        /// </summary>
        public bool? psc_whatsapp { get; set; }

        public ClienteTelefone()
        {
        }

        /// <summary>
        /// Sets neither Id, pes_id nor psc_id. A phone built this way has a null psc_id, the
        /// indexed column, until the caller sets it.
        /// </summary>
        public ClienteTelefone(int? ClienteId, int tpt_id, string psc_numero, string psc_ramal, bool psc_principal, string psc_observacao, bool? psc_whatsapp)
        {
            this.ClienteId = ClienteId;
            this.tpt_id = tpt_id;
            this.psc_numero = psc_numero;
            this.psc_ramal = psc_ramal;
            this.psc_principal = psc_principal;
            this.psc_observacao = psc_observacao;
            this.psc_whatsapp = psc_whatsapp;
        }
    }
}
