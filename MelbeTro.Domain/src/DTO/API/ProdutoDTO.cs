/*
 * Carries a product with its flags, optional reference ids, tax and unit objects, price lists,
 * stock data, custom fields, variants and images. Each variant in produtoGrade carries its own
 * price, cost, markup, quantity, active flag and images. The small classes after ProdutoDTO each
 * wrap a single id, a pair of stock values or one image.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class ProdutoDTO
    {
        /// <summary>
        /// pro_id is an int; copying the long pro_id from ProdutoCampoPersonalizado or
        /// ProdutoAlterarDTO into it needs an explicit cast.
        /// </summary>
        public int pro_id { get; set; }

        public long? pro_codigo { get; set; }

        public bool pro_ativo { get; set; }

        /// <summary>
        /// pro_escalanaorelevante is the only nullable bool, so it can be unset as well as true or
        /// false.
        /// </summary>
        public bool? pro_escalanaorelevante { get; set; }

        /// <summary>
        /// lpi_valorvenda is a non-nullable decimal defaulting to 0, while pro_markup is nullable.
        /// </summary>
        public decimal lpi_valorvenda { get; set; }

        public long? mar_id { get; set; }

        public long? gru_id { get; set; }

        public long? sgp_id { get; set; }

        public int? csv_id { get; set; }

        public string pro_ean { get; set; }

        public bool pro_usabalanca { get; set; }

        public string pro_cnpjfabricante { get; set; }

        public long? ncm_id { get; set; }

        public string pro_descricao { get; set; }

        public string pro_referencia { get; set; }

        public bool pro_materiaprima { get; set; }

        public bool pro_kitcomposicao { get; set; }

        public string pro_fci { get; set; }

        public bool pro_produto { get; set; }

        public string pro_modelo { get; set; }

        public bool pro_servico { get; set; }

        public bool pro_eaninvalido { get; set; }

        public string pro_observacao { get; set; }

        public string pro_codigoetiqueta { get; set; }

        public int? pis_id { get; set; }

        public bool pro_fabricacaopropria { get; set; }

        public IcmsUfProduto icmsUf { get; set; }

        public UnidadeMedida ump { get; set; }

        public Cest cen { get; set; }

        public OrigemMercadoria orm { get; set; }

        public TipoProdutoSped tpi { get; set; }

        public List<ListaPreco> listaPreco { get; set; }

        public decimal? pro_markup { get; set; }

        public DadosEstoque estoque { get; set; }
        /// <summary>
        /// camposAdicionais is a single string next to the typed produtoCampoPersonalizado list,
        /// and nothing here converts one into the other.
        /// </summary>
        public string camposAdicionais { get; set; }
        public List<ProdutoCampoPersonalizado> produtoCampoPersonalizado { get; set; }
        public List<ProdutoGradeDTO> produtoGrade { get; set; }

        /// <summary>
        /// Every list property starts null until assigned.
        /// </summary>
        public List <ImagensDTO> imagens { get; set; }

    }

    /// <summary>
    /// Both values are non-nullable decimals that read 0 when unset.
    /// </summary>
    public class DadosEstoqueDTO
    {
        public decimal pre_qtde { get; set; }

        public decimal pre_custoultimacompra { get; set; }
    }

    public class UnidadeMedidaDTO
    {
        public string ump_id { get; set; }
    }

    public class CestDTO
    {
        /// <summary>
        /// cen_id is a nullable int, whereas the ids in UnidadeMedidaDTO, OrigemMercadoriaDTO and
        /// TipoProdutoSpedDTO are strings.
        /// </summary>
        public int? cen_id { get; set; }
    }

    public class OrigemMercadoriaDTO
    {
        public string orm_id { get; set; }
    }

    public class TipoProdutoSpedDTO
    {
        public string tpi_id { get; set; }
    }

    public class ImagensDTO
    {
        /// <summary>
        /// base64img holds image bytes as Base64 text; principal and imagemComprimida default to
        /// false, and nothing here limits how many images are marked principal.
        /// </summary>
        public string base64img { get; set; }
        public bool principal { get; set; }
        public bool imagemComprimida { get; set; }
    }

    /// <summary>
    /// prg_id and the decimal values are nullable, so a variant can leave price, cost, markup or
    /// quantity unset, while prg_ativa defaults to false.
    /// </summary>
    public class ProdutoGradeDTO
    {
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public string descricaoGrade { get; set; }
        public decimal? prg_valorvenda { get; set; }
        public decimal? pre_custoultimacompra { get; set; }
        public decimal? prg_markup { get; set; }
        public decimal? pre_qtde { get; set; }
        public bool prg_ativa { get; set; }
        public List<ModalidadeGrade> modalidadeGrade { get; set; }
        public List<ImagensDTO> imagens { get; set; }
    }

    /// <summary>
    /// Holds one mgp_id for a variant's modalidadeGrade list.
    /// </summary>
    public class ModalidadeGrade
    {
        public long mgp_id { get; set; }

    }

}
