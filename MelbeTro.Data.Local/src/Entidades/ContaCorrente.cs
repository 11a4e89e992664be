/*
 * Maps the ContaCorrente table, where each ctc_id the caller supplies carries a description, an
 * optional active flag and an optional loc_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ContaCorrente")]
    public class ContaCorrente
    {
        [PrimaryKey]
        public long ctc_id { get; set; }
        public bool? ctc_ativo { get; set; }
        public string ctc_descricao { get; set; }
        public long? loc_id { get; set; }
    }
}
