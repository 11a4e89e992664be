/*
 * Describes an order's item lines for reporting, with pricing, cost, purchase-order reference, tax
 * and freight values. PedidoItemRptDTO uses column-style names with the pdi_ prefix;
 * RetornoPedidoItemRptDTO holds the same 26 values under readable names and, in its constructor,
 * builds squemaRetorno with one entry per data property in declaration order. Money and quantity
 * properties are decimal and are declared "decimal"; the Int64 and int codes are declared
 * "number"; text fields are declared "string". Changing a property therefore means changing its
 * schema entry too, keeping the name spelled exactly as the property.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// Flat item row; every value except the two ids, the purchase-order fields, the NCM codes and
    /// the observation is decimal.
    /// </summary>
    public class PedidoItemRptDTO
    {
        public Int64 ped_id { get; set; }
        public Int64 pro_id { get; set; }
        /// <summary>
        /// Quantity is decimal, so fractional amounts such as 2.5 can be held.
        /// </summary>
        public decimal pdi_quantidade { get; set; }
        public decimal pdi_valorunitario { get; set; }
        public decimal pdi_valoracrescimo { get; set; }
        public decimal pdi_valordesconto { get; set; }
        public decimal pdi_valortotal { get; set; }
        public decimal pdi_custoatual { get; set; }
        public decimal pdi_customedio { get; set; }
        /// <summary>
        /// The purchase-order number is text while its item number is an int; the schema follows
        /// this with "string" and "number".
        /// </summary>
        public string pdi_nroordemcompra { get; set; }
        public int pdi_nroitemordemcompra { get; set; }
        /// <summary>
        /// ICMS, ICMS ST and IPI each come as a triple of base, percentual and valor; no property
        /// here derives one from the others.
        /// </summary>
        public decimal pdi_basecalculoicms { get; set; }
        public decimal pdi_percentualicms { get; set; }
        public decimal pdi_valoricms { get; set; }
        public decimal pdi_basecalculoicmsst { get; set; }
        public decimal pdi_percentualicmsst { get; set; }
        public decimal pdi_valoricmsst { get; set; }
        public decimal pdi_basecalculoipi { get; set; }
        public decimal pdi_percentualipi { get; set; }
        public decimal pdi_valoripi { get; set; }
        public string pdi_ncm { get; set; }
        public string pdi_ncmext { get; set; }
        /// <summary>
        /// Freight, insurance and other charges are kept per item, beside the item's total.
        /// </summary>
        public decimal pdi_valorfrete { get; set; }
        public decimal pdi_valorseguro { get; set; }
        public decimal pdi_valoroutrasdespesas { get; set; }
        public string pdi_observacao { get; set; }
    }

    /// <summary>
    /// Readable-named counterpart of PedidoItemRptDTO; property count and order match the 26 schema
    /// entries built below.
    /// </summary>
    public class RetornoPedidoItemRptDTO
    {
        public Int64 codigo_Pedido { get; set; }
        public Int64 codigo_Produto { get; set; }
        public decimal quantidade { get; set; }
        public decimal valor_Unitario { get; set; }
        public decimal valor_Acrescimo { get; set; }
        public decimal valor_Desconto { get; set; }
        public decimal valor_Total { get; set; }
        public decimal custo_Atual { get; set; }
        public decimal custo_Medio { get; set; }
        public string numero_Ordem_Compra { get; set; }
        /// <summary>
        /// An int, declared "number" below like the Int64 codes.
        /// </summary>
        public int numero_Item_Ordem_Compra { get; set; }
        public decimal base_Calculo_Icms { get; set; }
        public decimal percentual_Icms { get; set; }
        public decimal valor_Icms { get; set; }
        public decimal base_Calculo_Icms_St { get; set; }
        public decimal percentual_Icms_St { get; set; }
        public decimal valor_Icms_St { get; set; }
        public decimal base_Calculo_Ipi { get; set; }
        public decimal percentual_Ipi { get; set; }
        public decimal valor_Ipi { get; set; }
        /// <summary>
        /// NCM codes are strings here, and the schema declares both NCM columns "string", so the
        /// report tool receives text under a text type.
        /// </summary>
        public string codigo_Ncm { get; set; }
        public string codigo_Ncm_Ext { get; set; }
        public decimal valor_Frete { get; set; }
        public decimal valor_Seguro { get; set; }
        public decimal valor_Outras_Despesas { get; set; }
        /// <summary>
        /// Free-text observation is a string, and its schema entry is "string".
        /// </summary>
        public string observacao_Item { get; set; }

        /// <summary>
        /// A new 26-entry list is made for every instance, so a report with 100 items holds 100
        /// copies of the same column description.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoPedidoItemRptDTO()
        {
            // Entries are added in property declaration order, so a consumer reading them in
            // sequence gets the columns in that order.
            squemaRetorno = new List<SchemaDTO>();

            // Each entry's name repeats the property name exactly; renaming a property without
            // editing its entry leaves the schema naming a column that no property carries.
            var col = new SchemaDTO();
            col.name = "codigo_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Produto";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "quantidade";
            // Quantity is declared "decimal", not "number", matching its decimal property.
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Unitario";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Acrescimo";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Desconto";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Total";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "custo_Atual";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "custo_Medio";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Ordem_Compra";
            // The purchase-order number is declared "string", so values that look numeric are
            // still passed as text.
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Item_Ordem_Compra";
            // The int item number shares the "number" type with the Int64 codes above.
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The nine tax columns follow one pattern: base, percentual and valor for ICMS, then
            // ICMS ST, then IPI, each declared "decimal".
            col.name = "base_Calculo_Icms";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "percentual_Icms";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Icms";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "base_Calculo_Icms_St";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "percentual_Icms_St";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Icms_St";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "base_Calculo_Ipi";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "percentual_Ipi";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Ipi";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Ncm";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Ncm_Ext";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // Freight, insurance and other-charges columns are "decimal" like the other money
            // values.
            col.name = "valor_Frete";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Seguro";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Outras_Despesas";
            col.type = "decimal";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "observacao_Item";
            col.type = "string";
            // Last of the 26 entries; its position matches observacao_Item being the last data
            // property.
            squemaRetorno.Add(col);
        }
    }
}
