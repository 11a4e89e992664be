/*
 * Kind of referenced document: NF-e (1) or CT-e (2).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoDocumentoReferenciado
    {
        [Description("NF-e")]
        NFe = 1,
        [Description("CT-e")]
        CTe = 2
    }
}
