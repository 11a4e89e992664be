/*
 * Maps the GrupoProduto table; gru_ativo is not nullable, so a new object starts as false.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("GrupoProduto")]
    public class GrupoProduto
    {
        [PrimaryKey]
        public long gru_id { get; set; }
        public bool gru_ativo { get; set; }
        public string gru_nome { get; set; }
    }
}
