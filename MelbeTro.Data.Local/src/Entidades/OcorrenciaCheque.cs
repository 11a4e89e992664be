/*
 * Maps one row of the OcorrenciaCheque table, which ties an observation to a cheque through
 * ChequeId. The parameterized constructor fills the link fields and leaves both keys unset.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("OcorrenciaCheque")]
    public class OcorrenciaCheque
    {
        /// <summary>
        /// SQLite assigns this key when the row is inserted, so it stays null on a newly built
        /// object.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? och_id { get; set; }
        public long ChequeId { get; set; }
        public int? cmc_id { get; set; }
        public long? usu_id { get; set; }
        public string och_observacao { get; set; }

        public OcorrenciaCheque()
        {
        }

        public OcorrenciaCheque(long ChequeId, int? cmc_id, long? usu_id, string och_observacao)
        {
            this.ChequeId = ChequeId;
            this.cmc_id = cmc_id;
            this.usu_id = usu_id;
            this.och_observacao = och_observacao;
        }
    }
}
