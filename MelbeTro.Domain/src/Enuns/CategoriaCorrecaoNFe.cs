/*
 * Categories of NF-e corrections, valued 1 to 8, each with a display label.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum CategoriaCorrecaoNFe
    {
        [Description("Destinatário")]
        Destinatario = 1,
        [Description("Item")]
        Item = 2,
        [Description("Tranporte")]
        Transporte = 3,
        [Description("Faturamento")]
        Faturamento = 4,
        [Description("Identificação da NFe")]
        IdentificacaoNFe = 5,
        /// <summary>
        /// This member name starts in lowercase, so parsing by name must use that exact casing
        /// unless case is ignored.
        /// </summary>
        [Description("Contingência ou erro")]
        contingenciaOuErro = 6,
        [Description("Nota técnica")]
        NotaTecnica = 7,
        [Description("Manual do contribuinte")]
        ManualContribuinte = 8
    }
}
