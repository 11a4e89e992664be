/*
 * Maps the Fornecedor table, where each for_id the caller supplies gives a supplier's CNPJ and
 * name.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Fornecedor")]
    public class Fornecedor
    {
        [PrimaryKey]
        public long for_id { get; set; }
        public string pej_cnpj { get; set; }
        public string pes_nome { get; set; }
    }
}
