using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Estados do Brasil
    /// </summary>
    public enum EstadoIBGE
    {
        /// <summary>
        /// Acre
        /// </summary>
        [XmlEnum("12"), Description("AC - Acre")]
        AC = 12,
        /// <summary>
        /// Alagoas
        /// </summary>
        [XmlEnum("27"), Description("AL - Alagoas")]
        AL = 27,
        /// <summary>
        /// Amazonas
        /// </summary>
        [XmlEnum("13"), Description("AM - Amazonas")]
        AM = 13,
        /// <summary>
        /// Amapá
        /// </summary>
        [XmlEnum("16"), Description("AP - Amapá")]
        AP = 16,
        /// <summary>
        /// Bahia
        /// </summary>
        [XmlEnum("29"), Description("BA - Bahia")]
        BA = 29,
        /// <summary>
        /// Ceará
        /// </summary>
        [XmlEnum("23"), Description("CE - Ceará")]
        CE = 23,
        /// <summary>
        /// Distrito Federal
        /// </summary>
        [XmlEnum("53"), Description("DF - Distrito Federal")]
        DF = 53,
        /// <summary>
        /// Espírito Santo
        /// </summary>
        [XmlEnum("32"), Description("ES - Espírito Santo")]
        ES = 32,
        /// <summary>
        /// Goias
        /// </summary>
        [XmlEnum("52"), Description("GO - Goiás")]
        GO = 52,
        /// <summary>
        /// Maranhão
        /// </summary>
        [XmlEnum("21"), Description("MA - Maranhão")]
        MA = 21,
        /// <summary>
        /// Minas Gerais
        /// </summary>
        [XmlEnum("31"), Description("MG - Minas Gerais")]
        MG = 31,
        /// <summary>
        /// Mato Grosso do Sul
        /// </summary>
        [XmlEnum("50"), Description("MS - Mato Grosso do Sul")]
        MS = 50,
        /// <summary>
        /// Mato Grosso
        /// </summary>
        [XmlEnum("51"), Description("MT - Mato Grosso")]
        MT = 51,
        /// <summary>
        /// Pará
        /// </summary>
        [XmlEnum("15"), Description("PA - Pará")]
        PA = 15,
        /// <summary>
        /// Paraíba
        /// </summary>
        [XmlEnum("25"), Description("PB - Paraíba")]
        PB = 25,
        /// <summary>
        /// Pernambuco
        /// </summary>
        [XmlEnum("26"), Description("PE - Pernambuco")]
        PE = 26,
        /// <summary>
        /// Piauí
        /// </summary>
        [XmlEnum("22"), Description("PI - Piauí")]
        PI = 22,
        /// <summary>
        /// Paraná
        /// </summary>
        [XmlEnum("41"), Description("PR - Paraná")]
        PR = 41,
        /// <summary>
        /// Rio de Janeiro
        /// </summary>
        [XmlEnum("33"), Description("RJ - Rio de Janeiro")]
        RJ = 33,
        /// <summary>
        /// Rio Grande do Norte
        /// </summary>
        [XmlEnum("24"), Description("RN - Rio Grande do Norte")]
        RN = 24,
        /// <summary>
        /// Rondonia
        /// </summary>
        [XmlEnum("11"), Description("RO - Rondônia")]
        RO = 11,
        /// <summary>
        /// Roraima
        /// </summary>
        [XmlEnum("14"), Description("RR - Roraima")]
        RR = 14,
        /// <summary>
        /// Rio Grande do Sul
        /// </summary>
        [XmlEnum("43"), Description("RS - Rio Grande do Sul")]
        RS = 43,
        /// <summary>
        /// Santa Catarina
        /// </summary>
        [XmlEnum("42"), Description("SC - Santa Catarina")]
        SC = 42,
        /// <summary>
        /// Sergipe
        /// </summary>
        [XmlEnum("28"), Description("SE - Sergipe")]
        SE = 28,
        /// <summary>
        /// São Paulo
        /// </summary>
        [XmlEnum("35"), Description("SP - São Paulo")]
        SP = 35,
        /// <summary>
        /// Tocantins
        /// </summary>
        [XmlEnum("17"), Description("TO - Tocantins")]
        TO = 17,
        /// <summary>
        /// Ambiente Nacional
        /// </summary>
        [XmlEnum("91"), Description("NFe - Ambiente Nacional")]
        AN = 91,
        /// <summary>
        /// ND and NAOINFORMADO both equal 0, which is also default(EstadoIBGE). A stored or cast 0
        /// cannot tell them apart, and ToString or Enum.GetName may return either name. Every other
        /// member's value equals its XML code, for example SP = 35 with code "35", so casting a
        /// numeric code gives the matching member. AN (91) carries the national environment
        /// description rather than a state name. Members are listed by abbreviation, not by code.
        /// Enum.GetValues sorts by value, so its list starts with the zero members, then RO (11),
        /// and ends with AN (91).
        /// </summary>
        [XmlEnum(""), Description("UF DESCONHECIDA")]
        ND = 0,
        /// <summary>
        /// Não informado
        /// </summary>
        [XmlEnum("0"), Description("UF NÃO INFORMADA")]
        NAOINFORMADO = 0,
    }
}
