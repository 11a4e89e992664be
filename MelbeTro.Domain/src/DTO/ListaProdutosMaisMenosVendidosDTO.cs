/*
 * One row per pro_id with valor and quantidade. ump_casasdecimais travels with ump_id, and no
 * rounding is applied here.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaProdutosMaisMenosVendidosDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public string ump_id { get; set; }
        public int ump_casasdecimais { get; set; }
        public decimal valor { get; set; }
        public decimal quantidade { get; set; }
    }
}
