/*
 * Holds a salesperson in two report shapes. VendedorRptDTO keeps the stored column names.
 * RetornoVendedorDTO uses output names and a schema list with a name and type label for each
 * output column. Its constructor fills that list with twelve entries in property order.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    public class VendedorRptDTO
    {

        public long ven_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// loc_id and ven_formacalculocomissao have private setters, and the class has nothing that
        /// sets them, so outside code can only read them.
        /// </summary>
        public long loc_id { get; private set; }
        public bool ven_externo { get; set;}
        /// <summary>
        /// Both commission percentages are nullable, so either one can be absent.
        /// </summary>
        public decimal? ven_perccomissaoavista { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public bool ven_consideradesconto { get; set;}
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_ativo { get; set;}
        public string ven_formulacomissao { get; set; }
        public int? ven_formacalculocomissao { get; private set; }

    }

    public class RetornoVendedorDTO
    {

        public long codigo_Vendedor { get; set; }
        public long codigo_Pessoa { get; set; }
        public string nome_Vendedor { get; set; }
        public long codigo_Local { get; set; }
        /// <summary>
        /// The external and active flags are strings here, while considerar_Desconto stays a bool.
        /// </summary>
        public string vendedor_Externo { get; set; }
        public decimal? percentual_Comissao_A_Vista { get; set; }
        public decimal? percentual_Comissao_A_Prazo { get; set; }
        public bool considerar_Desconto { get; set; }
        public decimal? maximo_Desconto { get; set; }
        public string vendedor_Ativo { get; set; }
        public string formula_Comissao { get; set; }
        public int? forma_Calculo_Comissao { get; set; }
        /// <summary>
        /// Public and settable, so callers may replace it; each instance gets its own new list.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoVendedorDTO()
        {



            squemaRetorno = new List<SchemaDTO>();

            // Each block creates a new SchemaDTO, so the twelve entries are separate objects even
            // though one variable is reused.
            var schema = new SchemaDTO();
            schema.name = "codigo_Vendedor";
            schema.type = "number";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "codigo_Pessoa";
            schema.type = "number";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "nome_Vendedor";
            schema.type = "string";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "codigo_Local";
            schema.type = "number";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "vendedor_Externo";
            schema.type = "string";
            squemaRetorno.Add(schema);

            // The commission percentages and the maximum discount are labeled decimal, matching
            // their decimal? properties.
            schema = new SchemaDTO();
            schema.name = "percentual_Comissao_A_Vista";
            schema.type = "decimal";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "percentual_Comissao_A_Prazo";
            schema.type = "decimal";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "considerar_Desconto";
            schema.type = "bool";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "maximo_Desconto";
            schema.type = "decimal";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "vendedor_Ativo";
            schema.type = "string";
            squemaRetorno.Add(schema);


            schema = new SchemaDTO();
            schema.name = "formula_Comissao";
            schema.type = "string";
            squemaRetorno.Add(schema);


            // The only entry labeled int, for the nullable int forma_Calculo_Comissao.
            schema = new SchemaDTO();
            schema.name = "forma_Calculo_Comissao";
            schema.type = "int";
            squemaRetorno.Add(schema);


        }

    }
}
