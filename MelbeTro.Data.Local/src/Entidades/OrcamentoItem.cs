/*
 * Maps one item row of the OrcamentoItem table: product, optional grade, quantity, unit price,
 * discount and note. The constructor fills these and stores the grade text in mgp_descricao. It
 * leaves both keys and the orc_id and OrcamentoId links unset.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("OrcamentoItem")]
    public class OrcamentoItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? oit_id { get; set; }
        /// <summary>
        /// Unlike orc_id and OrcamentoId, which are long, this link is an int, and it is the one
        /// the constructor sets.
        /// </summary>
        public int idOrcamento { get; set; }
        public string mgp_descricao { get; set; }
        public decimal oit_desconto { get; set; }
        public string oit_observacao { get; set; }
        public decimal oit_qtde { get; set; }
        public decimal oit_valorunitario { get; set; }
        public long? prg_id { get; set; }
        public string pro_descricao { get; set; }
        public long pro_id { get; set; }
        public long orc_id { get; set; }
        public long OrcamentoId { get; set; }

        public OrcamentoItem()
        {
        }

        public OrcamentoItem(int idOrcamento, long pro_id, long? prg_id, string pro_descricao, decimal oit_qtde, decimal oit_valorunitario, decimal oit_desconto, string oit_observacao, string grade)
        {
            this.idOrcamento = idOrcamento;
            this.pro_id = pro_id;
            this.prg_id = prg_id;
            this.pro_descricao = pro_descricao;
            this.oit_qtde = oit_qtde;
            this.oit_valorunitario = oit_valorunitario;
            this.oit_desconto = oit_desconto;
            this.oit_observacao = oit_observacao;
            // The grade parameter has no field of its own and is stored in mgp_descricao.
            this.mgp_descricao = grade;
        }
    }
}
