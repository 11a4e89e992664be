/*
 * Origin of goods for tax purposes, codes 0 to 8. XmlSerializer writes each as its digit, and each
 * Description repeats that digit with the rule it stands for.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum OrigemMercadoria
    {
        /// <summary>
        /// The labels refer to each other by code; for example, 0 excludes 3, 4, 5 and 8.
        /// Renumbering any member makes those labels wrong.
        /// </summary>
        [XmlEnum("0"), Description("0 - Nacional, exceto as indicadas nos códigos 3, 4, 5 e 8")]
        Nacional = 0,
        [XmlEnum("1"), Description("1 - Estrangeira - Importação direta, exceto a indicada no código 6")]
        importacaoDireta = 1,
        [XmlEnum("2"), Description("2 - Estrangeira - Adquirida no mercado interno, exceto a indicada no código 7")]
        estrangeiraAdquiridaBrasil = 2,
        /// <summary>
        /// Member names mix casing, as in importacaoDireta and
        /// nacionalConteudoIMportacaoSuperior40. Renaming one changes C# code that refers to it,
        /// but the XML codes stay the same.
        /// </summary>
        [XmlEnum("3"), Description("3 - Nacional, conteúdo de importação superior a 40% e inferior ou igual a 70%")]
        nacionalConteudoIMportacaoSuperior40 = 3,
        [XmlEnum("4"), Description("4 - Nacional, produção conforme os processos produtivos básicos")]
        NacionalProcessosProdutivosBasicos = 4,
        [XmlEnum("5"), Description("5 - Nacional, conteúdo de importação inferior ou igual a 40%")]
        NacionalConteudoImportacaoInferior40 = 5,
        [XmlEnum("6"), Description("6 - Estrangeira - Importação direta, sem similar nacional, constante em lista da CAMEX")]
        estrangeiraAdquiridaImportacaoDireta = 6,
        [XmlEnum("7"), Description("7 - Estrangeira - Adquirida no mercado interno, sem similar nacional, constante em lista da CAMEX")]
        EstrangeiraAdquiridaBrasilSemSimilar = 7,
        [XmlEnum("8"), Description("8 - Nacional, conteúdo de importação superior a 70%")]
        NacionalConteudoImportacaoSuperior70 = 8
    }
}
