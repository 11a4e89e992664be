/*
 * Flat row of pro_ and ump_ fields with decimal valor and quantidade; every value-type field is
 * non-nullable, so unset numbers read 0.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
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
