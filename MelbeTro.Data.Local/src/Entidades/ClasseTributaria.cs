/*
 * Maps the ClasseTributaria table, where each cct_id row gives a cct_codigo and optional CBS and
 * IBS reduction percentages.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ClasseTributaria")]
    public class ClasseTributaria
    {
        [PrimaryKey]
        public long cct_id { get; set; }
        public string cct_codigo { get; set; }
        public decimal? cct_percreducaocbs { get; set; }
        public decimal? cct_percreducaoibs { get; set; }
    }
}
