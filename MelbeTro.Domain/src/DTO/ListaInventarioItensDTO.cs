/*
 * One item row of an inventory list. prg_id and both stock quantities are nullable, so null means
 * no value was supplied, not zero.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaInventarioItensDTO
    {
        public long ivi_id { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public long? prg_id { get; set; }
        public string grade { get; set; }
        public decimal? ivi_estoqueanterior { get; set; }
        public decimal? ivi_estoqueatual { get; set; }
    }
}
