/*
 * Maps the IBPT table, where each row holds a chave, codigo and ex string with four decimal rates:
 * estadual, municipal, nacionalfederal and importadosfederal.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("IBPT")]
    public class IBPT
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string chave { get; set; }
        public string codigo { get; set; }
        public decimal estadual { get; set; }
        public string ex { get; set; }
        public decimal municipal { get; set; }
        public decimal nacionalfederal { get; set; }
        public decimal importadosfederal { get; set; }
    }
}
