namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// ListaProdutosKitDTO
    /// </summary>
    class ListaProdutosKitDTO
    {
        /// <summary>
        /// Propriedade Id do Produto (pro_id) (PK) (table:produtos, column:pro_id)
        /// </summary>
        public long pro_id { get; set; }

        /// <summary>
        /// Propriedade Código do produto (table:produtos, column:pro_codigo)
        /// </summary>
        public long pro_codigo { get; set; }

        /// <summary>
        /// Propriedade Descrição do produto (table:produtos, column:pro_descricao)
        /// </summary>
        public string pro_descricao { get; set; }

        /// <summary>
        /// Propriedade Referência do produto (table:produtos, column:pro_referencia)
        /// </summary>
        public string pro_referencia { get; set; }

        /// <summary>
        /// Part of a kit listing. The fields from here down come from joins, so the grade fields
        /// are null for products without a grade.
        /// </summary>
        public string pro_ean { get; set; }

        /// <summary>
        /// True when the product is itself a kit made of other items.
        /// </summary>
        public bool pro_kitcomposicao { get; set; }

        public string pro_codigoetiqueta { get; set; }

        public long ltp_id { get; set; }

        public long? prg_id { get; set; }

        /// <summary>
        /// Null when this row is not a kit component.
        /// </summary>
        public long? pkc_id { get; set; }

        /// <summary>
        /// Id of the kit that contains this component.
        /// </summary>
        public long? pro_idkit { get; set; }

        public string grade { get; set; }

        public string descricaokit { get; set; }

        public decimal lpi_valorvenda { get; set; }

        /// <summary>
        /// Quantity of this component inside one kit.
        /// </summary>
        public decimal pkc_qtde { get; set; }

        public string ump_id { get; set; }

        /// <summary>
        /// Label code for the grade variant, separate from pro_codigoetiqueta.
        /// </summary>
        public string prg_codigoetiqueta { get; set; }
    }
}
