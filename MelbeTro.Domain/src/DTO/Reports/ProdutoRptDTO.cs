/*
 * Describes products for reporting, with group, subgroup, brand, unit of measure, codes and type
 * flags. ProdutoRptDTO holds column-style fields; RetornoProdutoRptDTO holds readable names, keeps
 * the five flags as strings, and its constructor builds a 20-entry schema in property order.
 * codigo_Interno_Produto is the one data property with no schema entry. The nullable group,
 * subgroup and brand ids are declared "number", and every other column "string".
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    public class ProdutoRptDTO
    {
        public Int64 pro_id { get; set; }
        public string pro_descricao { get; set; }
        /// <summary>
        /// Subgroup, group and brand ids are nullable, so a product may have none of them.
        /// </summary>
        public Int64? sgp_id { get; set; }
        public string sgp_nome { get; set; }
        public Int64? gru_id { get; set; }
        public string gru_nome { get; set; }
        public Int64? mar_id { get; set; }
        public string mar_nome { get; set; }
        /// <summary>
        /// The unit-of-measure id is a string, not a number.
        /// </summary>
        public string ump_id { get; set; }
        public string ump_descricao { get; set; }
        /// <summary>
        /// pro_codigo is a separate Int64 from pro_id.
        /// </summary>
        public Int64 pro_codigo { get; set; }
        /// <summary>
        /// The barcode is a string, so leading zeros are kept.
        /// </summary>
        public string pro_ean { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_referencia { get; set; }
        public string pro_modelo { get; set; }
        /// <summary>
        /// Five bool flags describe the product's kind and state; they are separate fields, so the
        /// code does not stop more than one from being true.
        /// </summary>
        public bool pro_produto { get; set; }
        public bool pro_servico { get; set; }
        public bool pro_materiaprima { get; set; }
        public bool pro_ativo { get; set; }
        public string pro_observacao { get; set; }
        public bool pro_kitcomposicao { get; set; }
    }

    /// <summary>
    /// Readable-named product row with 21 data properties and a 20-entry schema.
    /// </summary>
    public class RetornoProdutoRptDTO
    {
        public Int64 codigo_Produto { get; set; }
        public string descricao_Produto { get; set; }
        /// <summary>
        /// Nullable Int64 values are declared "number"; SchemaDTO carries no nullability, so
        /// consumers see null without a marker.
        /// </summary>
        public Int64? codigo_Sub_Grupo { get; set; }
        public string nome_Sub_Grupo { get; set; }
        public Int64? codigo_Grupo { get; set; }
        public string nome_Grupo { get; set; }
        public Int64? codigo_Marca { get; set; }
        public string nome_Marca { get; set; }
        public string sigla_Unidade_Medida { get; set; }
        public string descricao_Unidade_Medida { get; set; }
        /// <summary>
        /// codigo_Interno_Produto has no schema entry; the schema moves from
        /// descricao_Unidade_Medida straight to codigo_de_Barras.
        /// </summary>
        public Int64 codigo_Interno_Produto { get; set; }
        public string codigo_de_Barras { get; set; }
        public string codigo_Etiqueta { get; set; }
        public string codigo_Referencia { get; set; }
        public string descricao_Modelo { get; set; }
        /// <summary>
        /// The five flags are strings here, so the schema declares them "string".
        /// </summary>
        public string produto_Mercadoria { get; set; }
        public string produto_Servico { get; set; }
        public string produto_Materia_Prima { get; set; }
        public string produto_Kit_Composicao { get; set; }
        public string produto_Ativo { get; set; }
        public string observacao_Produto { get; set; }

        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoProdutoRptDTO()
        {
            // Built anew for each instance, so N products carry N copies of this list.
            squemaRetorno = new List<SchemaDTO>();

            var col = new SchemaDTO();
            col.name = "codigo_Produto";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Produto";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Sub_Grupo";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Sub_Grupo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Grupo";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Grupo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Marca";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Marca";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "sigla_Unidade_Medida";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Unidade_Medida";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The barcode column follows the unit-of-measure description, skipping
            // codigo_Interno_Produto.
            col.name = "codigo_de_Barras";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Etiqueta";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Referencia";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Modelo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "produto_Mercadoria";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "produto_Servico";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "produto_Materia_Prima";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // produto_Kit_Composicao comes before produto_Ativo, as in the property order,
            // although the source class declares pro_ativo before pro_kitcomposicao.
            col.name = "produto_Kit_Composicao";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "produto_Ativo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // Last of the 20 entries.
            col.name = "observacao_Produto";
            col.type = "string";
            squemaRetorno.Add(col);
        }
    }
}
