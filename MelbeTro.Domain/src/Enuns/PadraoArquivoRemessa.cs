/*
 * Layout of a bank remittance file, numbered 1 to 3: CNAB 400, CNAB 240 or CRB 643.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum PadraoArquivoRemessa
    {
        [Description("CNAB 400")]
        CNAB_400 = 1,
        [Description("CNAB 240")]
        CNAB_240 = 2,
        [Description("CRB 643")]
        CRB_643 = 3
    }
}
