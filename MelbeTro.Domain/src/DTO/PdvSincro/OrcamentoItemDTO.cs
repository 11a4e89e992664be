/*
 * Quote item line with product, optional grade, quantity, unit value, discount and note. All three
 * amounts are non-nullable decimals that default to zero.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class OrcamentoItemDTO
    {

        public long oit_id { get; set; }
        public long orc_id { get; set; }
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public long? prg_id { get; set; }
        public string mgp_descricao { get; set; }
        public decimal oit_qtde { get; set; }
        public decimal oit_valorunitario { get; set; }
        public decimal oit_desconto { get; set; }
        public string oit_observacao { get; set; }

    }
}
