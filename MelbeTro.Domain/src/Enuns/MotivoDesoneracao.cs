/*
 * Reasons a tax exemption applies. NaoDefinido (0) is the unset default, and XmlSerializer writes
 * each member as its number in text.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum MotivoDesoneracao
    {
        [XmlEnum("0"), Description("Não definido")]
        NaoDefinido = 0,
        /// <summary>
        /// The values are sparse: 2 is skipped, and the list jumps from 12 to 16 and then to 90. A
        /// min-to-max range check would accept codes that are not defined, while Enum.IsDefined
        /// accepts only declared ones.
        /// </summary>
        [XmlEnum("1"), Description("Táxi")]
        Taxi = 1,
        [XmlEnum("3"), Description("Produtor agropecuário")]
        ProdutorAgropecuario = 3,
        [XmlEnum("4"), Description("Frotista/locadora")]
        FrotistaLocadora = 4,
        [XmlEnum("5"), Description("Diplomático/consular")]
        DiplomaticoConsular = 5,
        [XmlEnum("6"), Description("Utilitários e motocicletas da Amazônia Ocidental e áreas de livre comércio")]
        AmazoniaOcidental = 6,
        [XmlEnum("7"), Description("SUFRAMA")]
        Suframa = 7,
        [XmlEnum("8"), Description("Venda a órgão público")]
        VendaOrgaoPublico = 8,
        [XmlEnum("9"), Description("Outros")]
        Outros = 9,
        [XmlEnum("10"), Description("Deficiente condutor")]
        DeficienteCondutor = 10,
        [XmlEnum("11"), Description("Deficiente não condutor")]
        DeficienteNaoCondutor = 11,
        [XmlEnum("12"), Description("Órgão de fomento e desenvolvimento agropecuário")]
        OrgaoFomento = 12,
        [XmlEnum("16"), Description("Olimpíadas Rio 2016")]
        Olimpiadas = 16,
        /// <summary>
        /// SolicitadoFisco, an exemption requested by the tax authority, is the highest code.
        /// </summary>
        [XmlEnum("90"), Description("Solicitado pelo Fisco")]
        SolicitadoFisco = 90
    }
}
