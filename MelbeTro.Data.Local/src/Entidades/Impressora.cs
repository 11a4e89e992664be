/*
 * Maps the Impressora table and stores every setting as text, sizes and dpi included, so callers
 * must parse those values before using them as numbers; SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Impressora")]
    public class Impressora
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string imp_alturaetiqueta { get; set; }
        public string imp_descricao { get; set; }
        public string imp_dpi { get; set; }
        public string imp_larguraetiqueta { get; set; }
        public string imp_linguagem { get; set; }
        public string imp_marca { get; set; }
        public string imp_nomerede { get; set; }
    }
}
