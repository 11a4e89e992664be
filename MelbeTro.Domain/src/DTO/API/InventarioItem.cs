namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Item contado num inventário: o produto vem pelo id ou pelo código do tipo informado.
    /// </summary>
    public class InventarioItem
    {
        public long? ivi_id { get; set; }
        public long inv_id { get; set; }
        public long? pro_id { get; set; }
        public long? prg_id { get; set; }
        public string CodigoProduto { get; set; }
        public int? TipoCodigoProduto { get; set; }
        public decimal qtde { get; set; }
    }
}
