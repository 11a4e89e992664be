/*
 * A product record of pro_ fields plus references to single-member wrappers (UnidadeMedida, Cest,
 * OrigemMercadoria, TipoProdutoSped) and lists of prices and custom fields. Alongside it come
 * DadosEstoque, and RegimeFiscal and RegimeTributario, each holding a nullable Int32 key. Nothing
 * here computes a value; price, markup and stock numbers are held exactly as given.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    public class Produto
    {

        public Int64 pro_id { get; set; }
        public Int64 pro_codigo { get; set; }
        public Boolean pro_ativo { get; set; }
        public Int32 emp_id { get; set; }
        public Boolean? pro_escalanaorelevante { get; set; }
        /// <summary>
        /// lpi_valorvenda is a plain Decimal, reading 0 when unset, while the listaPreco list
        /// starts null.
        /// </summary>
        public Decimal lpi_valorvenda { get; set; }
        public Int64? mar_id { get; set; }
        public Int64? gru_id { get; set; }
        public Int64? sgp_id { get; set; }
        public Int32? csv_id { get; set; }
        public String pro_ean { get; set; }
        public Boolean pro_usabalanca { get; set; }
        public String pro_cnpjfabricante { get; set; }
        public Int64? ncm_id { get; set; }
        public String pro_descricao { get; set; }
        public String pro_referencia { get; set; }
        public Boolean pro_materiaprima { get; set; }
        public Boolean pro_kitcomposicao { get; set; }
        public String pro_fci { get; set; }
        public Boolean pro_produto { get; set; }
        public String pro_modelo { get; set; }
        public Boolean pro_servico { get; set; }
        public Boolean pro_eaninvalido { get; set; }
        public string pro_observacao { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public Int32 loc_id { get; set; }
        public Int32? pis_id { get; set; }
        public Boolean pro_fabricacaopropria { get; set; }
        public IcmsUfProduto icmsUf { get; set; }
        public UnidadeMedida ump { get; set; }
        public Cest cen { get; set; }
        public OrigemMercadoria orm { get; set; }
        public TipoProdutoSped tpi { get; set; }
        public List<ListaPreco> listaPreco { get; set; }
        public Decimal? pro_markup { get; set; }
        public DadosEstoque estoque { get; set; }
        /// <summary>
        /// camposAdicionais is a single string while produtoCampoPersonalizado is a list; they are
        /// separate members and neither fills the other.
        /// </summary>
        public string camposAdicionais { get; set; }
        public List<ProdutoCampoPersonalizado> produtoCampoPersonalizado { get; set; }
    }

    public class DadosEstoque
    {
        /// <summary>
        /// pre_qtde and pre_custoultimacompra are non-nullable Decimals, so an unset value reads 0.
        /// </summary>
        public Decimal pre_qtde { get; set; }
        public Decimal pre_custoultimacompra { get; set; }
    }

    public class UnidadeMedida
    {
        /// <summary>
        /// ump_id is a String, as are orm_id and tpi_id below, while cen_id is a nullable Int32.
        /// </summary>
        public String ump_id { get; set; }
    }

    public class Cest
    {
        public Int32? cen_id { get; set; }
    }

    public class OrigemMercadoria
    {
        public string orm_id { get; set; }
    }

    public class TipoProdutoSped
    {
        public string tpi_id { get; set; }
    }

    public class RegimeFiscal
    {
        public Int32? key { get; set; }
    }

    public class RegimeTributario
    {
        public Int32? key { get; set; }
    }
}
