/*
 * Company categories numbered 1 to 5; IndustriaSubstituicaoTributaria (5) is labelled "Substituto
 * Tributário", apart from SubstituicaoTributaria (4).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum Categoria
    {
        [Description("Comércio")]
        Comercio = 1,
        [Description("Indústria")]
        Industria = 2,
        [Description("Serviço")]
        Servico = 3,
        [Description("Substituição Tributária")]
        SubstituicaoTributaria = 4,
        [Description("Substituto Tributário")]
        IndustriaSubstituicaoTributaria = 5
    }
}
