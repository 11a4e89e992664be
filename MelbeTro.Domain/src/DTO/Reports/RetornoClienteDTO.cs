using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// This is the customer report return. Some types change from the source row: cliente_Ativo and
    /// fisica_Juridica are strings here, while in the source they are a bool and an int.
    /// </summary>
    public class RetornoClienteDTO
    {
        /// <summary>
        /// Codigo do Cliente
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public long codigo_Cliente { get; set; }

        /// <summary>
        /// Codigo Interno do Cliente
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public long codigo_Interno_Cliente { get; set; }

        /// <summary>
        /// Nao Protestar
        /// ini: 
        /// fim: 
        /// default: false
        /// type: Bool
        /// </summary>
        /// 
        public bool nao_Protestar { get; set; }

        /// <summary>
        /// Valor Limite credito
        /// ini: 
        /// fim: 
        /// default: null
        /// type: Monetary
        /// </summary>
        /// 
        public decimal? valor_Limite_Credito { get; set; }

        /// <summary>
        /// Data Inicial do Limite de Credito
        /// ini: 
        /// fim: 
        /// default: null
        /// type: dd/mm/aaaa
        /// </summary>
        /// 
        public DateTime? data_Inicial_Limite_Credito { get; set; }

        /// <summary>
        /// Data Final do Limite de Credito
        /// ini: 
        /// fim: 
        /// default: null
        /// type: dd/mm/aaaa
        /// </summary>
        /// 
        public DateTime? data_Final_Limite_Credito { get; set; }

        /// <summary>
        /// Observacao
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string observacao { get; set; }

        /// <summary>
        /// Regime Tributario Fiscal
        /// ini: 
        /// fim: 
        /// default: null
        /// type: Number
        /// </summary>
        /// 
        public int? regime_Tributario_Fiscal { get; set; }

        /// <summary>
        /// Cliente Ativo
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cliente_Ativo { get; set; }

        /// <summary>
        /// Venda Somente a Vista
        /// ini: 
        /// fim: 
        /// default: false
        /// type: Bool
        /// </summary>
        /// 
        public bool venda_Somente_A_Vista { get; set; }

        /// <summary>
        /// Codigo da Pessoa cliente
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public long codigo_Pessoa { get; set; }

        /// <summary>
        /// Nome do cliente
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string nome_Cliente { get; set; }

        /// <summary>
        /// Pessoa Fisica Juridica
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public string fisica_Juridica { get; set; }

        /// <summary>
        /// Cliente Estrangeiro
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cliente_Estrangeiro { get; set; }

        /// <summary>
        /// squemaRetorno tells consumers each field's name and type. Every name must match a
        /// property exactly, or a consumer will not find the column.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }

        /// <summary>
        /// The schema is built in a fixed order that does not follow the order the properties are
        /// declared in; codigo_Pessoa comes second.
        /// </summary>
        public RetornoClienteDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            SchemaDTO a = new SchemaDTO();

            a.name = "codigo_Cliente";
            a.type = "number";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "codigo_Pessoa";
            a.type = "number";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "codigo_Interno_Cliente";
            a.type = "number";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "nao_Protestar";
            a.type = "bool";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "valor_Limite_Credito";
            a.type = "decimal";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "data_Inicial_Limite_Credito";
            a.type = "date";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "data_Final_Limite_Credito";
            a.type = "date";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "observacao";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "regime_Tributario_Fiscal";
            a.type = "int";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // The schema declares "string" for cliente_Ativo, which matches the property, not the
            // bool it comes from.
            a.name = "cliente_Ativo";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "venda_Somente_A_Vista";
            a.type = "bool";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "nome_Cliente";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // The schema declares "int" while the property holds a string, so any consumer that
            // uses the schema must convert the value.
            a.name = "fisica_Juridica";
            a.type = "int";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cliente_Estrangeiro";
            a.type = "string";
            squemaRetorno.Add(a);
        }
    }
}
