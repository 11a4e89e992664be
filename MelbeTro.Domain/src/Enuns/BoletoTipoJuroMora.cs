/*
 * Late-interest modes: value per day is 1, monthly rate is 2 and exemption is 3.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoTipoJuroMora
    {
        [Description("1 - Valor por Dia")]
        ValorDia = 1,
        [Description("2 - Taxa Mensal")]
        TaxaMensal = 2,
        [Description("3 - Isento")]
        Isento = 3
    }
}
