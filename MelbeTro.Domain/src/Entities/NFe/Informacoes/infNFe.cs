using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Emitente;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Observacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;

namespace MelbeTro.Domain.Entities.NFe.Informacoes
{
    /// <summary>
    /// Informações da NF-e (grupo A), in the element order of layout 4.00.
    /// </summary>
    public class infNFe
    {
        [XmlAttribute]
        public string versao { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        public ide ide { get; set; }

        public emit emit { get; set; }

        public dest dest { get; set; }

        public retirada retirada { get; set; }

        public entrega entrega { get; set; }

        [XmlElement("det")]
        public List<det> det { get; set; }

        public total total { get; set; }

        public transp transp { get; set; }

        public cobr cobr { get; set; }

        public pag pag { get; set; }

        public infIntermed infIntermed { get; set; }

        public infAdic infAdic { get; set; }
    }

    /// <summary>
    /// Local de retirada (grupo F); only the UF is read.
    /// </summary>
    public class retirada
    {
        public string UF { get; set; }
    }

    /// <summary>
    /// Local de entrega (grupo G); only the UF is read.
    /// </summary>
    public class entrega
    {
        public string UF { get; set; }
    }

    /// <summary>
    /// Intermediador da transação (grupo YB).
    /// </summary>
    public class infIntermed
    {
        public string CNPJ { get; set; }

        public string idCadIntTran { get; set; }
    }
}
