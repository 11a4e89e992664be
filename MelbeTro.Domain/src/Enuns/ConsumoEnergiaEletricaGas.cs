/*
 * Energy or gas consumption classes numbered 1 to 8 with display labels, ordered alphabetically by
 * those labels.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum ConsumoEnergiaEletricaGas
    {
        [Description("Comercial")]
        Comercial = 1,
        [Description("Consumo Próprio")]
        ConsumoProprio = 2,
        [Description("Iluminação Pública")]
        IluminacaoPublica = 3,
        [Description("Industrial")]
        Industrial = 4,
        [Description("Poder Público")]
        PoderPublico = 5,
        [Description("Residencial")]
        Residencial = 6,
        [Description("Rural")]
        Rural = 7,
        /// <summary>
        /// ServicoPublico has the highest value, 8, and no member has the value 0.
        /// </summary>
        [Description("Serviço Público")]
        ServicoPublico = 8
    }
}
