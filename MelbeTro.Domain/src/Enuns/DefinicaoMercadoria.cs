/*
 * Classifies an item as product (1), service (2) or both (3), with Description giving display
 * text.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum DefinicaoMercadoria
    {
        [Description("Produto")]
        Produto = 1,
        [Description("Servico")]
        Servico = 2,
        [Description("Ambos")]
        Ambos = 3,
    }
}
