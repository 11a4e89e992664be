namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// Product read from a scale barcode. The value and quantity stay null when the barcode does
    /// not carry them.
    /// </summary>
    public class ProdutoBalancaDTO
    {
        /// <summary>
        /// Propriedade Id do Produto (pro_id) (PK) (table:produtos, column:pro_id)
        /// </summary>
        public long pro_id { get; set; }

        /// <summary>
        /// Propriedade ean do produto (table:produtos, column:pro_ean)
        /// </summary>
        public string ean { get; set; }

        /// <summary>
        /// Propriedade Quantidade de casas decimais (table:unidademedidas, column:ump_casasdecimais)
        /// </summary>
        public int? ump_casasdecimais { get; set; }

        /// <summary>
        /// Propriedade Valor do produto da balanca
        /// </summary>
        public decimal? valorProdutoBalanca { get; set; }

        /// <summary>
        /// Propriedade Quantidade do produto da balanca
        /// </summary>
        public decimal? quantidadeProdutoBalanca { get; set; }

        /// <summary>
        /// Propriedade Valor venda (table:listaprecositens, column:lpi_valorvenda)
        /// </summary>
        public decimal lpi_valorvenda { get; set; }
    }
}
