/*
 * Filter with a required inventarioId and optional brand, group and subgroup ids.
 */
namespace MelbeTro.Domain.DTO
{
    public class CarregarProdutosInventarioDTO
    {
        public long inventarioId { get; set; }

        public long? marcaId { get; set; }

        public long? grupoProdutoId { get; set; }

        public long? subgrupoProdutoId { get; set; }
    }
}
