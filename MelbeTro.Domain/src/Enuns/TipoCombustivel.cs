/*
 * Vehicle fuel types numbered 1 to 18, from single fuels to mixed and electric sources, each with
 * a Portuguese label in its Description attribute; no member is 0, so an unset value matches none.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCombustivel
    {
        [Description ("Álcool")]
        Alcool = 1,
        [Description("Gasolina")]
        Gasolina = 2,
        [Description("Diesel")]
        Diesel = 3,
        [Description("Gasogênio")]
        Gasogenio = 4,
        [Description("Gas metano")]
        GasMetano = 5,
        /// <summary>
        /// Values 6 and 7 split electric power into an internal or an external source.
        /// </summary>
        [Description("Elétrico / Fonte interna")]
        EletricoFonteInterna = 6,
        [Description("Elétrico / Fonte externa")]
        EletricoFonteExterna = 7,
        /// <summary>
        /// Values 8 to 10 pair a liquid fuel with natural gas under the combustível label; values
        /// 12 to 15 use the veicular label instead.
        /// </summary>
        [Description("Gasolina / Gas natural combustível")]
        GasolinaGasNaturalCombustivel = 8,
        [Description("Álcool / Gas natural combustível")]
        AlcoolGasNaturalCombustivel = 9,
        [Description("Diesel / Gas natural combustível")]
        DieselGasNaturalCombustivel = 10,
        /// <summary>
        /// Value 11 points to a free-text observation field rather than naming a fuel.
        /// </summary>
        [Description("Vide campo observação")]
        VideCampoObservacao = 11,
        [Description("Álcool / Gas natural veicular")]
        AlcoolGasNaturalVeicular = 12,
        [Description("Gasolina / Gas natural veicular")]
        GasolinaGasNaturalVeicular = 13,
        [Description("Diesel / Gas natural veicular")]
        DeiselGasNaturalVeicular = 14,
        [Description("Gas natural veicular")]
        GasNaturalVeicular = 15,
        [Description("Álcool / Gasolina")]
        AlcoolGasolina = 16,
        [Description("Gasolina / Álcool / Gas natural")]
        GasolinaAlcoolGasNatural = 17,
        [Description("Gasolina / Eletrónico")]
        GasolinaEletronico = 18
    }
}
