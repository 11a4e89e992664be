using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Assinatura;
using MelbeTro.Domain.Enuns;

// Mensagens de envio aos serviços da NF-e (leiaute 4.00 e eventos/distribuição 1.00), as
// ServicosNFe monta e FuncoesXml serializa. Os retornos estão em Entities/NFe/Servicos.

namespace MelbeTro.Domain.Entities.NFe.Servicos.Status
{
    /// <summary>Consulta do status do serviço (NFeStatusServico4).</summary>
    [XmlRoot("consStatServ", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class consStatServ
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public EstadoIBGE cUF { get; set; }

        public string xServ { get; set; } = "STATUS";
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Consulta
{
    /// <summary>Consulta da situação da NF-e pela chave de acesso (NFeConsultaProtocolo4).</summary>
    [XmlRoot("consSitNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class consSitNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public string xServ { get; set; } = "CONSULTAR";

        public string chNFe { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao
{
    /// <summary>Lote de NF-e enviado para autorização (NFeAutorizacao4).</summary>
    [XmlRoot("enviNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class enviNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public int idLote { get; set; }

        public IndicadorSincronizacao indSinc { get; set; }

        [XmlElement("NFe")]
        public List<global::MelbeTro.Domain.Entities.NFe.NFe> NFe { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Evento
{
    /// <summary>Lote de eventos (NFeRecepcaoEvento4).</summary>
    [XmlRoot("envEvento", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class envEvento
    {
        [XmlAttribute]
        public string versao { get; set; }

        public int idLote { get; set; }

        [XmlElement("evento")]
        public List<evento> evento { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao
{
    /// <summary>Pedido de inutilização de uma faixa de numeração (NFeInutilizacao4), assinado no infInut.</summary>
    [XmlRoot("inutNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class inutNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        public infInutEnv infInut { get; set; }

        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }
    }

    public class infInutEnv
    {
        [XmlAttribute]
        public string Id { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public string xServ { get; set; } = "INUTILIZAR";

        public EstadoIBGE cUF { get; set; }

        public string ano { get; set; }

        public string CNPJ { get; set; }

        public ModeloDocumentoNFe mod { get; set; }

        public int serie { get; set; }

        public long nNFIni { get; set; }

        public long nNFFin { get; set; }

        public string xJust { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe
{
    /// <summary>
    /// Pedido de distribuição de DF-e de interesse (NFeDistribuicaoDFe): pelo último NSU
    /// (distNSU), por um NSU (consNSU) ou pela chave de acesso (consChNFe).
    /// </summary>
    [XmlRoot("distDFeInt", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class distDFeInt
    {
        [XmlAttribute]
        public string versao { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public EstadoIBGE? cUFAutor { get; set; }

        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public distNSU distNSU { get; set; }

        public consNSU consNSU { get; set; }

        public consChNFe consChNFe { get; set; }

        public bool ShouldSerializecUFAutor() { return cUFAutor.HasValue; }
    }

    public class distNSU
    {
        public string ultNSU { get; set; }
    }

    public class consNSU
    {
        public string NSU { get; set; }
    }

    public class consChNFe
    {
        public string chNFe { get; set; }
    }
}
