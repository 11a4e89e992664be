/*
 * Which product code to use: GTIN/EAN, label code, product code or reference, numbered 0 to 3,
 * with GTIN/EAN as the default.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCodigoProdutoUtilizar
    {
        [Description("GTIN/EAN")]
        GTIN_EAN = 0,

        [Description("Código Etiqueta")]
        CodigoEtiqueta = 1,

        [Description("Código do Produto")]
        CodigoProduto = 2,

        [Description("Referência do Produto")]
        Referencia = 3
    }
}
