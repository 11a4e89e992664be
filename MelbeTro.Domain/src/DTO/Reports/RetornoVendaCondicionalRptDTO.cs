/*
 * Defines a conditional sale in two report shapes. VendaCondicionalRptDTO keeps the stored column
 * names. RetornoVendaCondicionalRptDTO renames them for output and carries a schema list that
 * gives each output column a name and a type label. Its constructor builds that list, so every new
 * instance starts with the same thirteen entries in property order.
 */
using System;
using System.Collections.Generic;


namespace MelbeTro.Domain.DTO.Reports
{
    public class VendaCondicionalRptDTO
    {

        public long vnc_id { get; set; }
        public long ven_id { get; set; }
        public long cli_id { get; set; }
        public long loc_id { get; set; }
        public long vnc_numero { get; set; }
        public DateTime vnc_datalancamento { get; set; }
        public DateTime vnc_prazoretorno { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public DateTime? vnc_entregaagendada { get; set; }
        public string vnc_enderecoentrega { get; set; }
        public string vnc_telefonecliente { get; set; }
        public string vnc_observacao { get; set; }
        /// <summary>
        /// Situation is an int here but a string in the return shape.
        /// </summary>
        public int vnc_situacao { get; set; }
    }

    /// <summary>
    /// The property positions line up with VendaCondicionalRptDTO: five longs, two dates, the flag,
    /// an optional date and then text. The flag and the situation are strings here.
    /// </summary>
    public class RetornoVendaCondicionalRptDTO
    {

        public long codigo_Condicional { get; set; }
        public long codigo_Vendedor { get; set; }
        public long codigo_Cliente { get; set; }
        public long codigo_Local { get; set; }
        public long codigo_Condicional_Interno { get; set; }
        public DateTime data_Lancamento_Condicional { get; set; }
        public DateTime data_Retorno_Condicional { get; set; }
        public string levar_Condicional_Para_Cliente { get; set; }
        public DateTime? data_de_entrega_condicional_agendado { get; set; }
        public string endereco_Para_Entrega_Do_Condicional { get; set; }
        public string telefone_Do_Cliente { get; set; }
        public string observacao_Do_Condicional { get; set; }
        public string situacao_Do_Condicional { get; set; }
        /// <summary>
        /// Public and settable, so a caller may replace or extend the list after construction.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }

        public RetornoVendaCondicionalRptDTO()
        {



            // A fresh list for each instance, so a change to one report's schema does not reach
            // another.
            squemaRetorno = new List<SchemaDTO>();

            // One variable is reused, but each block creates a new SchemaDTO before adding it, so
            // the list holds thirteen distinct objects rather than one object added repeatedly.
            var schema = new SchemaDTO();
            schema.name = "codigo_Condicional";
            schema.type = "number";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "codigo_Vendedor";
            schema.type = "number";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "codigo_Cliente";
            schema.type = "number";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "codigo_Local";
            schema.type = "number";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "codigo_Condicional_Interno";
            schema.type = "number";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            // Both date columns carry the label "date"; the optional delivery date below carries
            // the same label.
            schema.name = "data_Lancamento_Condicional";
            schema.type = "date";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "data_Retorno_Condicional";
            schema.type = "date";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "levar_Condicional_Para_Cliente";
            schema.type = "bool";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "data_de_entrega_condicional_agendado";
            schema.type = "date";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "endereco_Para_Entrega_Do_Condicional";
            schema.type = "string";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "telefone_Do_Cliente";
            schema.type = "string";
            squemaRetorno.Add(schema);

            schema = new SchemaDTO();
            schema.name = "observacao_Do_Condicional";
            schema.type = "string";
            squemaRetorno.Add(schema);

            // Last of the thirteen entries; the list order follows the property declaration order
            // above, one entry per data property.
            schema = new SchemaDTO();
            schema.name = "situacao_Do_Condicional";
            schema.type = "string";
            squemaRetorno.Add(schema);


        }
    }
}
