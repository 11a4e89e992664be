/*
 * Local SQLite table that BancoDados creates on first open, with one column per property and
 * ctc_id as key.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CategoriaContaGerencial")]
    public class CategoriaContaGerencial
    {
        [PrimaryKey]
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public int? ctc_receitadespesa { get; set; }
    }
}
