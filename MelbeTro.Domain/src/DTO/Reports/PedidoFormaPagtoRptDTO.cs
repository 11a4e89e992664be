/*
 * Holds an order's payment rows for reporting in two shapes: PedidoFormaPagtoRptDTO with
 * column-style names, and RetornoPedidoFormaPagtoRptDTO with readable names plus a column schema.
 * The Retorno constructor fills squemaRetorno with one name/type entry per data property, in the
 * order the properties are declared, so the six-column description travels with each row object.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// Flat row with column-prefixed names (ped_, fpg_, cpg_, pfp_); it has no schema of its own.
    /// </summary>
    public class PedidoFormaPagtoRptDTO
    {
        public Int64 ped_id { get; set; }
        public Int64 fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public Int64 cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal pfp_valor { get; set; }
    }

    public class RetornoPedidoFormaPagtoRptDTO
    {
        public Int64 codigo_Pedido { get; set; }
        public Int64 codigo_Forma_Pagamento { get; set; }
        public string descricao_Forma_Pagamento { get; set; }
        public Int64 codigo_Condicao_Pagamento { get; set; }
        public string descricao_Condicao_Pagamento { get; set; }
        public decimal valor_Pago { get; set; }

        /// <summary>
        /// Rebuilt by every constructor call, so a list of N rows carries N identical six-entry
        /// schemas; the public setter lets a caller replace or null it.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoPedidoFormaPagtoRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            var col = new SchemaDTO();
            col.name = "codigo_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);

            // A new SchemaDTO is created before each Add because the list stores references;
            // reusing one instance would leave every entry showing the last name and type set.
            col = new SchemaDTO();
            col.name = "codigo_Forma_Pagamento";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Forma_Pagamento";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Condicao_Pagamento";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Condicao_Pagamento";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "valor_Pago";
            // The money value is declared "decimal", while the Int64 codes above are declared
            // "number".
            col.type = "decimal";
            squemaRetorno.Add(col);
        }
    }
}
