/*
 * Selects the CSC request: query active codes, request a new one or revoke an active one, written
 * to XML as 1, 2 or 3.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IdentificadorOperacaoCsc
    {
        [XmlEnum("1"), Description("Consulta CSC Ativos")]
        ioConsultaCscAtivos = 1,
        [XmlEnum("2"), Description("Solicita novo CSC")]
        ioSolicitaNovoCsc = 2,
        [XmlEnum("3"), Description("Revoga CSC Ativo")]
        ioRevogaCscAtivo = 3
    }
}
