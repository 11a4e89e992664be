/*
 * Defines a product record whose identifiers, codes and flags are written through Set methods that
 * check a value, when they check it at all, before storing it. The public constructor calls those
 * setters in a fixed order, so the same checks run at creation and on later changes. The protected
 * constructor builds an instance without any of them. Only members marked DataMember take part in
 * data-contract serialization, which leaves out most navigation properties and every scalar from
 * pro_diasvalidade onward. The CNPJ check reads the scale flag, which is why the constructor sets
 * that flag just before the CNPJ.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Most scalar properties have private setters, so outside code can change them only through
    /// the Set methods below. pro_id, pro_markup, codigo_integracao, anp_id and every property
    /// after anp_id have public setters and are assigned with no check.
    /// </summary>
    [DataContract]
    public class Produto : EntidadeSincro
    {
        [DataMember]
        public long pro_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public long? sgp_id { get; private set; }

        /// <summary>
        /// Not a DataMember, so gru_id is left out of data-contract serialization even though the
        /// constructor always sets it through SetGru_Id.
        /// </summary>
        public long? gru_id { get; private set; }

        [DataMember]
        public long? mar_id { get; private set; }

        [DataMember]
        public string orm_id { get; private set; }

        [DataMember]
        public string tpi_id { get; private set; }

        [DataMember]
        public string ump_id { get; private set; }

        [DataMember]
        public int? csv_id { get; private set; }

        [DataMember]
        public long? ncm_id { get; private set; }

        [DataMember]
        public long? pis_id { get; private set; }

        [DataMember]
        public string cei_id { get; private set; }

        [DataMember]
        public long pro_codigo { get; private set; }

        [DataMember]
        public string pro_ean { get; private set; }

        [DataMember]
        public string pro_codigoetiqueta { get; private set; }

        [DataMember]
        public string pro_descricao { get; private set; }

        [DataMember]
        public string pro_referencia { get; private set; }

        [DataMember]
        public string pro_modelo { get; private set; }

        [DataMember]
        public bool pro_produto { get; private set; }

        [DataMember]
        public bool pro_servico { get; private set; }

        [DataMember]
        public bool pro_materiaprima { get; private set; }

        [DataMember]
        public bool pro_usabalanca { get; private set; }

        [DataMember]
        public bool pro_ativo { get; private set; }

        [DataMember]
        public string pro_observacao { get; private set; }

        [DataMember]
        public string pro_fci { get; private set; }

        [DataMember]
        public bool pro_kitcomposicao { get; private set; }

        [DataMember]
        public int? cen_id { get; private set; }

        [DataMember]
        public bool pro_usagrade { get; private set; }

        [DataMember]
        public bool pro_eaninvalido { get; private set; }

        /// <summary>
        /// Starts as null, and SetPro_CnpjFabricante skips its check while it is null. The public
        /// constructor always sets it to true or false, so only instances made by the protected
        /// constructor keep the null.
        /// </summary>
        [DataMember]
        public bool? pro_escalanaorelevante { get; private set; } = null;

        [DataMember]
        public string pro_cnpjfabricante { get; private set; }

        [DataMember]
        public DateTime? pro_datainclusao { get; private set; }

        /// <summary>
        /// Not a DataMember, so the markup is not serialized. The public setter and SetPro_Markup
        /// both store the value unchecked.
        /// </summary>
        public decimal? pro_markup { get; set; } = null;

        [DataMember]
        public bool pro_fabricacaopropria { get; private set; }

        [DataMember]
        public string codigo_integracao { get; set; }

        [DataMember]
        public int? anp_id { get; set; }

        /// <summary>
        /// Neither the constructor nor any Set method touches these properties, so after
        /// construction they hold their defaults: null, or false for pro_naocontrolaestoque. None
        /// of them is serialized.
        /// </summary>
        public int? pro_diasvalidade { get; set; }

        public bool? pro_controlelote { get; set; }

        public bool? pro_controleserial { get; set; }

        public bool? pro_frete { get; set; }

        public bool pro_naocontrolaestoque { get; set; }

        public long? trb_id { get; set; }

        public int? pro_visibilidade { get; set; }

        public long? cor_id { get; set; }

        public TipoProdutoServico? pro_tipoprodutoservico { get; set; }

        public long? idf_id { get; set; }

        public decimal? pro_pesoindexador { get; set; }

        public decimal? pro_descontomaximo { get; set; }

        public bool? pro_usaintegracao { get; set; }
        public int? pro_classificacao { get; set; }
        public string pro_descricaodetalhada { get; set; }

        /// <summary>
        /// Among the navigation properties below, only Ncm and ProdutosGrades carry DataMember, so
        /// only those two travel with the serialized product.
        /// </summary>
        public virtual Empresa Empresa { get; set; }

        public virtual Subgrupo Subgrupo { get; set; }

        public virtual Grupo grupo { get; set; }

        public virtual Marca Marca { get; set; }

        public virtual CstOrigemMercadoria CstOrigemMercadoria { get; set; }

        public virtual TipoProdutoSped TipoProdutoSped { get; set; }

        public virtual UnidadeMedida UnidadeMedida { get; set; }

        public virtual ServicoLc116 ServicoLc116 { get; set; }

        [DataMember]
        public virtual Ncm Ncm { get; set; }

        public virtual TabelaAnp TabelaAnp { get; set; }

        public virtual TributacaoPisCofins TributacaoPisCofins { get; set; }

        public virtual TributacaoIbsCbs TributacaoIbsCbs { get; set; }

        public virtual CestNcm CestNcms { get; set; }
        public virtual CorrelacaoIndOperNbsIbsCbs CorrelacaoIndOperNbsIbsCbs { get; set; }

        public virtual Indexador Indexador { get; set; }
        public virtual ICollection<ProdutoUnidade> ProdutoUnidades { get; set; }

        public virtual ICollection<ProdutoServico> ProdutoServico { get; set; }

        [DataMember]
        public virtual ICollection<ProdutoGrade> ProdutosGrades { get; set; }

        public virtual ICollection<PedidoItem> PedidosItens { get; set; }

        public virtual ICollection<OrdemCompraItem> OrdensComprasItens { get; set; }

        public virtual ICollection<OrcamentoItem> OrcamentosItens { get; set; }

        public virtual ProdutoVeiculo ProdutosVeiculos { get; set; }

        public virtual ProdutoArma ProdutosArmas { get; set; }

        public virtual ProdutoCombustivel ProdutoCombustivel { get; set; }

        public virtual ICollection<ProdutoConfiguracaoLocal> ProdutoConfiguracaoLocal { get; set; }

        public virtual ProdutoDetalheFisico ProdutoDetalheFisico { get; set; }

        public virtual ICollection<NotaFiscalItem> NotasFiscaisItens { get; set; }

        public virtual ICollection<ProdutoEstoque> ProdutosEstoques { get; set; }

        public virtual ICollection<VendaCondicionalItem> VendaCondicionalItens { get; set; }

        public virtual ICollection<ListaPrecoItem> ListaPrecoItem { get; set; }

        public virtual ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }

        public virtual ICollection<IcmsUfProduto> IcmsUfProduto { get; set; }

        public virtual ICollection<ProdutoTabelaCbenef> ProdutoTabelaCbenef { get; set; }

        public virtual ICollection<RetencaoClienteFornecedor> RetencaoClienteFornecedor { get; set; }

        public virtual ICollection<ControleVefItem> ControleVfeItem { get; set; }

        public virtual ICollection<ControleConsignacaoItem> ControleConsignacaoItem { get; set; }

        public virtual ICollection<PreVendaItem> PreVendaItem { get; set; }

        public virtual ICollection<ContratoServicoItem> ContratoServicoItem { get; set; }

        public virtual ICollection<ProdutoSerial> ProdutoSerial { get; set; }

        public virtual ICollection<ProdutoConversaoEstoque> ProdutoConversaoEstoque { get; set; }

        public virtual ICollection<ProdutoConversaoEstoque> ProdutoConversaoEstoqueBase { get; set; }

        public virtual ICollection<EstoqueSaldo> EstoqueSaldo { get; set; }

        public virtual ICollection<ProdutoEstoquePosicao> ProdutosEstoquesPosicao { get; set; }

        /// <summary>
        /// Creates an instance without running any setter or check, so required values such as
        /// emp_id and ump_id stay at their defaults. Only derived types or reflection-based tools
        /// can call it.
        /// </summary>
        protected Produto()
        {
        }

        /// <summary>
        /// Every argument goes through its Set method, so this constructor enforces the same rules
        /// as later edits. If a Guard call throws, construction stops at that setter and nothing
        /// after it is assigned. The values that always pass through a presence or id check are
        /// idEmpresa, idOrigemMercadoria, idUnidadeMedida and descricao. The optional parameters
        /// can be left out without changing this order.
        /// </summary>
        public Produto(int idEmpresa, long? idSubGrupo, long? idGrupo, long? idMarca, string idOrigemMercadoria, string idTipoProdutoSped, string idUnidadeMedida,
            int? idServicoLC116, long? idNCM, long? idPisCofins, string idCodigoCEI, long codigoProduto, string codigoEAN, string codigoEtiqueta,
            string descricao, string referencia, string modelo, bool produto, bool servico, bool materiaPrima, bool ativoInativo,
            string observacao, string fci, bool kitComposicao, int? cestNumero, bool usaBalanca = false, bool usaGrade = false, bool eanInvalido = false,
            bool produzidoEscalaNaoRelevante = false, string cnpjFabricanteMercadoria = null,
            decimal? markup = null, DateTime? dataInclusao = null, bool fabricacaoPropria = false)
        {
            SetEmp_Id(idEmpresa);
            SetSgp_Id(idSubGrupo);
            SetGru_Id(idGrupo);
            SetMar_Id(idMarca);
            SetOrm_Id(idOrigemMercadoria);
            SetTpi_Id(idTipoProdutoSped);
            SetUmp_Id(idUnidadeMedida);
            SetCsv_Id(idServicoLC116);
            SetNcm_Id(idNCM);
            SetPis_Id(idPisCofins);
            SetCei_Id(idCodigoCEI);
            SetPro_Codigo(codigoProduto);
            SetPro_Ean(codigoEAN);
            SetPro_CodigoEtiqueta(codigoEtiqueta);
            SetPro_Descricao(descricao);
            SetPro_Referencia(referencia);
            SetPro_Modelo(modelo);
            SetPro_Produto(produto);
            SetPro_Servico(servico);
            SetPro_MateriaPrima(materiaPrima);
            SetPro_UsaBalanca(usaBalanca);
            SetPro_Ativo(ativoInativo);
            SetPro_Observacao(observacao);
            SetPro_Fci(fci);
            SetPro_KitComposicao(kitComposicao);
            SetCen_Id(cestNumero);
            SetPro_UsaGrade(usaGrade);
            SetPro_EanInvalido(eanInvalido);
            // Must run before SetPro_CnpjFabricante. Otherwise pro_escalanaorelevante would still
            // be null when the CNPJ setter reads it, and the required-CNPJ check would be skipped.
            SetPro_EscalaNaoRelevante(produzidoEscalaNaoRelevante);
            SetPro_CnpjFabricante(cnpjFabricanteMercadoria);
            SetPro_Markup(markup);

            // A missing inclusion date becomes the local DateTime.Now taken at construction. A
            // supplied date is stored as given.
            if (!dataInclusao.HasValue)
                SetPro_DataInclusao(DateTime.Now);
            else
                SetPro_DataInclusao(dataInclusao);
            SetPro_FabricacaoPropria(fabricacaoPropria);
        }

        public void SetPro_DataInclusao(DateTime? dataInclusao)
        {
            pro_datainclusao = dataInclusao;
        }

        public void SetPro_Markup(decimal? markup)
        {
            pro_markup = markup;
        }

        /// <summary>
        /// Checks the CNPJ against the flag as it stands at call time. Setting the flag to true
        /// later through SetPro_EscalaNaoRelevante does not recheck a CNPJ that is already stored.
        /// </summary>
        public void SetPro_CnpjFabricante(string cnpjFabricanteMercadoria)
        {
            // The Guard check runs only when the flag has a value and that value is true. For
            // example, with the flag true and a CNPJ of "", the value goes to
            // Guard.ParaNullOuEmBranco. With the flag false or null, "" is stored directly.
            if (this.pro_escalanaorelevante.HasValue)
            {
                if (this.pro_escalanaorelevante.Value)
                {
                    Guard.ParaNullOuEmBranco(cnpjFabricanteMercadoria, "Para produtos com escala de produção não relevantes, você é obrigado a informar o CNPJ do fabricante.");
                }
            }
            pro_cnpjfabricante = cnpjFabricanteMercadoria;
        }

        public void SetPro_EscalaNaoRelevante(bool produzidoEscalaNaoRelevante)
        {
            pro_escalanaorelevante = produzidoEscalaNaoRelevante;
        }

        public void SetEmp_Id(int idEmpresa)
        {
            // The id goes to Guard.ParaIdValido with its message, and emp_id is assigned only
            // after that call returns.
            Guard.ParaIdValido(idEmpresa, "O código da empresa não foi informado!");
            emp_id = idEmpresa;
        }

        public void SetSgp_Id(long? idSubGrupo)
        {
            sgp_id = idSubGrupo;
        }

        public void SetGru_Id(long? idGrupo)
        {
            gru_id = idGrupo;
        }

        public void SetMar_Id(long? idMarca)
        {
            mar_id = idMarca;
        }

        public void SetOrm_Id(string idOrigemMercadoria)
        {
            // The presence check comes before int.Parse, which would throw ArgumentNullException
            // on a null string. Text that is not an integer, such as "A", makes int.Parse throw
            // FormatException. With default parsing " 3" is accepted and its spaces are kept in
            // orm_id, because the original string is stored, not the parsed number.
            Guard.ParaNullOuEmBranco(idOrigemMercadoria, "A origem do produto não foi informada!");
            Guard.ValidarValoresEntre(int.Parse(idOrigemMercadoria), 0, 8, "A origem da mercadoria deve estar entre 0 e 8!");
            orm_id = idOrigemMercadoria;
        }

        public void SetTpi_Id(string idTipoProdutoSped)
        {
            // A null or empty value skips the length check and is stored as given. Any other value
            // goes to ValidarTamanhoString with 2 as both its lower and upper bound.
            if (!String.IsNullOrEmpty(idTipoProdutoSped))
            {
                Guard.ValidarTamanhoString(idTipoProdutoSped, 2, 2, "O tamanho do tipo de produto deve ser no máximo 2 (dois) caracteres!");
            }
            tpi_id = idTipoProdutoSped;
        }

        public void SetUmp_Id(string idUnidadeMedida)
        {
            Guard.ParaNullOuEmBranco(idUnidadeMedida, "A unidade de medida do produto não foi informada!");
            ump_id = idUnidadeMedida;
        }

        public void SetCsv_Id(int? idServicoLC116)
        {
            csv_id = idServicoLC116;
        }

        public void SetNcm_Id(long? idNCM)
        {
            ncm_id = idNCM;
        }

        public void SetPis_Id(long? idPisCofins)
        {
            pis_id = idPisCofins;
        }

        public void SetCei_Id(string idCodigoCEI)
        {
            // Null or empty values are stored without a check. Other values are checked against
            // bounds 1 and 3.
            if (!String.IsNullOrEmpty(idCodigoCEI))
            {
                Guard.ValidarTamanhoString(idCodigoCEI, 1, 3, "O tamanho do enquadramento do IPI deve ser no máximo 3 (três) caracteres!");
            }
            cei_id = idCodigoCEI;
        }

        public void SetPro_Codigo(long codigoProduto)
        {
            pro_codigo = codigoProduto;
        }

        public void SetPro_Ean(string codigoEAN)
        {
            // Null or empty EAN values skip the check. Other values are checked against bounds 1
            // and 20 before they are stored.
            if (!String.IsNullOrEmpty(codigoEAN))
            {
                Guard.ValidarTamanhoString(codigoEAN, 1, 20, "O tamanho do EAN, pro_ean deve ser no máximo 20 caracteres!");
            }
            pro_ean = codigoEAN;
        }

        public void SetPro_CodigoEtiqueta(string codigoEtiqueta)
        {
            pro_codigoetiqueta = codigoEtiqueta;
        }

        public void SetPro_Descricao(string descricao)
        {
            // Length is measured on the raw argument, before trimming. For example, "  Caneta  "
            // counts as 10 characters even though the trimmed result is 6.
            if (!String.IsNullOrEmpty(descricao))
            {
                Guard.ValidarTamanhoString(descricao, 1, 100, "O tamanho do descrição do produto, deve ser no máximo 100 caracteres!");
            }
            // Runs after the length check, so a null or blank description reaches this presence
            // check.
            Guard.ParaNullOuEmBranco(descricao, "A descrição do produto não foi informada!");
            // Stores the result of TextoHelper.RemoveEspacoInicioFinal, not the raw argument, so
            // the stored text can be shorter than the text whose length was checked.
            pro_descricao = TextoHelper.RemoveEspacoInicioFinal(descricao);
        }

        public void SetPro_Referencia(string referencia)
        {
            // Same pattern as the other optional text fields: null or empty is stored as is, and
            // anything else is checked against 1 to 50.
            if (!String.IsNullOrEmpty(referencia))
            {
                Guard.ValidarTamanhoString(referencia, 1, 50, "O tamanho da informação do referencia deve ser no máximo 50 caracteres!");
            }
            pro_referencia = referencia;
        }

        public void SetPro_Modelo(string modelo)
        {
            if (!String.IsNullOrEmpty(modelo))
            {
                Guard.ValidarTamanhoString(modelo, 1, 50, "O tamanho da informação do modelo, pro_modelo deve ser no máximo 50 caracteres!");
            }
            pro_modelo = modelo;
        }

        public void SetPro_Produto(bool produto)
        {
            pro_produto = produto;
        }

        public void SetPro_Servico(bool servico)
        {
            pro_servico = servico;
        }

        public void SetPro_MateriaPrima(bool materiaPrima)
        {
            pro_materiaprima = materiaPrima;
        }

        public void SetPro_UsaBalanca(bool usaBalanca)
        {
            pro_usabalanca = usaBalanca;
        }

        public void SetPro_Ativo(bool ativoInativo)
        {
            pro_ativo = ativoInativo;
        }

        public void SetPro_Observacao(string observacao)
        {
            // Observations allow bounds 1 to 500. Null or empty values bypass the check.
            if (!String.IsNullOrEmpty(observacao))
            {
                Guard.ValidarTamanhoString(observacao, 1, 500, "O tamanho da informação do observacao deve ser no máximo 500 caracteres!");
            }
            pro_observacao = observacao;
        }

        public void SetPro_Fci(string fci)
        {
            // FCI text is checked against bounds 1 to 36 only when it is not null or empty.
            if (!String.IsNullOrEmpty(fci))
            {
                Guard.ValidarTamanhoString(fci, 1, 36, "O tamanho da informação do FCI deve ser no máximo 36 caracteres!");
            }
            pro_fci = fci;
        }

        public void SetPro_KitComposicao(bool kitComposicao)
        {
            pro_kitcomposicao = kitComposicao;
        }

        /// <summary>
        /// Stores the CEST number from the constructor in cen_id with no check, and null is
        /// allowed.
        /// </summary>
        public void SetCen_Id(int? cestNumero)
        {
            cen_id = cestNumero;
        }

        public void SetPro_UsaGrade(bool usaGrade)
        {
            pro_usagrade = usaGrade;
        }

        public void SetPro_EanInvalido(bool eanInvalido)
        {
            pro_eaninvalido = eanInvalido;
        }

        public void SetPro_FabricacaoPropria(bool fabricacaoPropria)
        {
            pro_fabricacaopropria = fabricacaoPropria;
        }
    }
}
