/*
 * Three nullable ids with no behavior; each may be left null on its own.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ProdutoFiltroDTO
    {
        public long? gru_id { get; set; }
        public long? mar_id { get; set; }
        public long? sgp_id { get; set; }
    }
}
