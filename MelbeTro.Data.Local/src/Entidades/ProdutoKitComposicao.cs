/*
 * Maps one kit component: product pro_id includes pro_iditemkit, with quantity, unit value,
 * optional grade and an active flag.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoKitComposicao")]
    public class ProdutoKitComposicao
    {
        [PrimaryKey]
        public long pkc_id { get; set; }
        public bool pkc_ativo { get; set; }
        public decimal pkc_qtde { get; set; }
        public decimal pkc_valorunitario { get; set; }
        public long? prg_id { get; set; }
        public long pro_id { get; set; }
        public long pro_iditemkit { get; set; }
    }
}
