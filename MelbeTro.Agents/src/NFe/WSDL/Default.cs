/*
 * Service contracts in which each call sends an XML node under a settable header. Authorization
 * adds a zipped variant that takes a string.
 */
using System.Xml;

namespace MelbeTro.Agents.NFe.WSDL
{
    public interface INfeServico
    {
        nfeCabecMsg nfeCabecMsg { get; set; }
        XmlNode Execute(XmlNode nfeDadosMsg);
    }

    public interface INfeServicoAutorizacao : INfeServico
    {
        XmlNode ExecuteZip(string nfeDadosMsgZip);
    }
}
