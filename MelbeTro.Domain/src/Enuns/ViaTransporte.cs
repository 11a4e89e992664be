using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Modalidade do frete.
    /// </summary>
    public enum ViaTransporte
    {
        /// <summary>
        /// Marítima.
        /// </summary>
        [Description("Marítima")]
        Maritima = 1,

        /// <summary>
        /// Fluvial.
        /// </summary>
        [Description("Fluvial")]
        Fluvial = 2,

        /// <summary>
        /// Lacustre.
        /// </summary>
        [Description("Lacustre")]
        Lacustre = 3,

        /// <summary>
        /// Aérea.
        /// </summary>
        [Description("Aérea")]
        Aerea = 4,

        /// <summary>
        /// Postal.
        /// </summary>
        [Description("Postal")]
        Postal = 5,

        /// <summary>
        /// Ferroviária.
        /// </summary>
        [Description("Ferroviária")]
        Ferroviaria = 6,

        /// <summary>
        /// Rodoviária.
        /// </summary>
        [Description("Rodoviária")]
        Rodoviaria = 7,

        /// <summary>
        /// Conduto / Rede Transmissão.
        /// </summary>
        [Description("Conduto / Rede Transmissão")]
        CondutoRedeTransmissao = 8,

        /// <summary>
        /// Meios Próprios.
        /// </summary>
        [Description("Meios Próprios")]
        MeiosProprios = 9,

        /// <summary>
        /// Entrada / Saída ficta.
        /// </summary>
        [Description("Entrada / Saída ficta")]
        EntradaSaidaFicta = 10,

        /// <summary>
        /// Courier.
        /// </summary>
        [Description("Courier")]
        Courier = 11,

        /// <summary>
        /// Handcarry. (NT 2013/005 v 1.10)
        /// </summary>
        [Description("Handcarry. (NT 2013/005 v 1.10)")]
        Handcarry = 12
    }
}
