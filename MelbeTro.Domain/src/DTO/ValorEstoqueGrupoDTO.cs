/*
 * Aggregate row: a nullable group id and name, with two non-nullable decimal totals.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValorEstoqueGrupoDTO
    {
        public long? gru_id { get; set; }
        public string gru_nome { get; set; }
        public decimal valorEstoque { get; set; }
        public decimal qtdTotalEstoque { get; set; }
    }
}
