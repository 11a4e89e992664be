using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Modelo do documento fiscal (mod): 55 NF-e, 65 NFC-e. DAV_LS marks the PDV's non-fiscal
    /// sale document, stored with model "00" and never sent to SEFAZ.
    /// </summary>
    public enum ModeloDocumentoNFe
    {
        [XmlEnum("00")]
        DAV_LS = 0,
        [XmlEnum("55")]
        NFe = 55,
        [XmlEnum("65")]
        NFCe = 65
    }

    /// <summary>
    /// Indicador de presença do comprador (indPres).
    /// </summary>
    public enum PresencaComprador
    {
        [XmlEnum("0")]
        NaoSeAplica = 0,
        [XmlEnum("1")]
        Presencial = 1,
        [XmlEnum("2")]
        NaoPresencialInternet = 2,
        [XmlEnum("3")]
        NaoPresencialTeleatendimento = 3,
        [XmlEnum("4")]
        EntregaADomicilio = 4,
        [XmlEnum("5")]
        PresencialForaDoEstabelecimento = 5,
        [XmlEnum("9")]
        NaoPresencialOutros = 9
    }

    /// <summary>
    /// Processo de emissão (procEmi).
    /// </summary>
    public enum ProcessoEmissao
    {
        [XmlEnum("0")]
        AplicativoContribuinte = 0,
        [XmlEnum("1")]
        AvulsaFisco = 1,
        [XmlEnum("2")]
        AvulsaContribuinteSiteFisco = 2,
        [XmlEnum("3")]
        AplicativoFisco = 3
    }

    /// <summary>
    /// Indicador da exigibilidade do ISS (indISS).
    /// </summary>
    public enum IndicadorISS
    {
        [XmlEnum("1")]
        Exigivel = 1,
        [XmlEnum("2")]
        NaoIncidencia = 2,
        [XmlEnum("3")]
        Isencao = 3,
        [XmlEnum("4")]
        Exportacao = 4,
        [XmlEnum("5")]
        Imunidade = 5,
        [XmlEnum("6")]
        SuspensaDecisaoJudicial = 6,
        [XmlEnum("7")]
        SuspensaProcessoAdministrativo = 7
    }

    /// <summary>
    /// Código de Situação Tributária do IPI.
    /// </summary>
    public enum CSTIPI
    {
        [XmlEnum("00")]
        ipi00 = 0,
        [XmlEnum("01")]
        ipi01 = 1,
        [XmlEnum("02")]
        ipi02 = 2,
        [XmlEnum("03")]
        ipi03 = 3,
        [XmlEnum("04")]
        ipi04 = 4,
        [XmlEnum("05")]
        ipi05 = 5,
        [XmlEnum("49")]
        ipi49 = 49,
        [XmlEnum("50")]
        ipi50 = 50,
        [XmlEnum("51")]
        ipi51 = 51,
        [XmlEnum("52")]
        ipi52 = 52,
        [XmlEnum("53")]
        ipi53 = 53,
        [XmlEnum("54")]
        ipi54 = 54,
        [XmlEnum("55")]
        ipi55 = 55,
        [XmlEnum("99")]
        Outras = 99
    }

    /// <summary>
    /// Indica se o valor do item (vProd) entra no valor total da NF-e (indTot).
    /// </summary>
    public enum IndicadorTotal
    {
        [XmlEnum("0")]
        ValorItemNaoCompoeTotalNota = 0,
        [XmlEnum("1")]
        ValorItemCompoeTotalNota = 1
    }

    /// <summary>
    /// Bandeira da operadora de cartão (tBand).
    /// </summary>
    public enum BandeiraCartao
    {
        [XmlEnum("01")]
        Visa = 1,
        [XmlEnum("02")]
        MasterCard = 2,
        [XmlEnum("03")]
        AmericanExpress = 3,
        [XmlEnum("04")]
        SoroCred = 4,
        [XmlEnum("05")]
        DinersClub = 5,
        [XmlEnum("06")]
        Elo = 6,
        [XmlEnum("07")]
        Hipercard = 7,
        [XmlEnum("08")]
        AURA = 8,
        [XmlEnum("09")]
        Cabal = 9,
        [XmlEnum("10")]
        Alelo = 10,
        [XmlEnum("11")]
        BanesCard = 11,
        [XmlEnum("12")]
        Calcard = 12,
        [XmlEnum("13")]
        Credz = 13,
        [XmlEnum("14")]
        Discover = 14,
        [XmlEnum("15")]
        GoodCard = 15,
        [XmlEnum("16")]
        GreenCard = 16,
        [XmlEnum("17")]
        Hiper = 17,
        [XmlEnum("18")]
        JCB = 18,
        [XmlEnum("19")]
        Mais = 19,
        [XmlEnum("20")]
        MaxVan = 20,
        [XmlEnum("21")]
        PoliCard = 21,
        [XmlEnum("22")]
        RedeCard = 22,
        [XmlEnum("23")]
        Sodexo = 23,
        [XmlEnum("24")]
        ValeCard = 24,
        [XmlEnum("25")]
        VeroCheque = 25,
        [XmlEnum("26")]
        VR = 26,
        [XmlEnum("27")]
        Ticket = 27,
        [XmlEnum("99")]
        Outros = 99
    }

    /// <summary>
    /// Códigos de situação (cStat) da SEFAZ que autorizam ou denegam o uso da NF-e.
    /// </summary>
    public enum TipoAutorizacaoNFe
    {
        NfeAutorizada = 100,
        UsoDenegado = 110,
        NfeAutorizadaForaPrazo = 150
    }
}
