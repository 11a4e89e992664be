/*
 * Describes the items of a conditional sale for reporting: VendaCondicionalItemRptDTO holds
 * column-style fields, and RetornoVendaCondicionalItemRptDTO holds readable names and builds a
 * seven-entry schema, in property order, covering every data property. Quantities and unit value
 * are decimal and declared "decimal"; the codes are declared "number", and the sequence is
 * declared "int".
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    public class VendaCondicionalItemRptDTO
    {
        public Int64 vnc_id { get; set; }
        public Int64 pro_id { get; set; }
        /// <summary>
        /// prg_id is nullable, so an item may have no grade code.
        /// </summary>
        public Int64? prg_id { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_quantidade { get; set; }
        public decimal vci_valorun { get; set; }
        /// <summary>
        /// The returned quantity is decimal, like the quantity itself, so partial amounts can be
        /// held.
        /// </summary>
        public decimal vci_devolvido { get; set; }
    }

    public class RetornoVendaCondicionalItemRptDTO
    {
        public Int64 codigo_Condicional { get; set; }
        public Int64 codigo_Produto { get; set; }
        /// <summary>
        /// Nullable, and declared "number" below without a nullability marker.
        /// </summary>
        public Int64? codigo_Produto_Grade { get; set; }
        public int sequencia_Item { get; set; }
        public decimal quantidade_Item { get; set; }
        public decimal valor_Unitario_Item { get; set; }
        public decimal quantidade_Item_Devolvido { get; set; }

        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoVendaCondicionalItemRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            var col = new SchemaDTO();
            col.name = "codigo_Condicional";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Produto";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // A nullable Int64 shares the "number" type with the two required codes.
            col.name = "codigo_Produto_Grade";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "sequencia_Item";
            // The sequence is declared "int", while int properties in the other report classes,
            // such as numero_Item_Ordem_Compra, are declared "number".
            col.type = "int";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "quantidade_Item";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Unitario_Item";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "quantidade_Item_Devolvido";
            col.type = "decimal";
            // Last of seven entries; count and order match the seven data properties.
            squemaRetorno.Add(col);
        }
    }
}
