/*
 * How a bank integration exchanges data: by file (1) or by web service (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IntegracaoBancoTipo
    {
        [Description("Arquivo")]
        ARQUIVO = 1,
        [Description("Web service")]
        WEBSERVICE = 2
    }
}
