/*
 * Maps the ContaGerencial table, keyed by ctg_id, with full and short descriptions, an active
 * flag, emp_id and optional ctc_id and dre_id links.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ContaGerencial")]
    public class ContaGerencial
    {
        [PrimaryKey]
        public long? ctg_id { get; set; }
        public bool ctg_ativo { get; set; }
        public string ctg_descricao { get; set; }
        public long? ctc_id { get; set; }
        public string ctg_descricaoResumida { get; set; }
        public string ctg_observacoes { get; set; }
        public long? dre_id { get; set; }
        public int emp_id { get; set; }
    }
}
