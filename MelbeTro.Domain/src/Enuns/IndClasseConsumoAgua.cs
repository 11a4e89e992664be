/*
 * Water consumption classes grouped by numeric range: residential bands 0 to 7, commercial and
 * industrial 20 to 27, public body 80, other kinds 90 to 97 and per-document records 99.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndClasseConsumoAgua
    {
        ConsResidencialAte50 = 0,
        ConsResidencialDe50a100 = 1,
        ConsResidencialDe100a200 = 2,
        ConsResidencialDe200a300 = 3,
        ConsResidencialDe300a400 = 4,
        ConsResidencialDe400a500 = 5,
        ConsResidencialDe500a1000 = 6,
        ConsResidencialAcima1000 = 7,
        /// <summary>
        /// A band keeps the same units digit in each group, so residential and commercial bands
        /// differ by 20; ConsResidencialDe100a200 is 2 and ConsComercialIndustrialDe100a200 is 22.
        /// </summary>
        ConsComercialIndustrialAte50 = 20,
        ConsComercialIndustrialDe50a100 = 21,
        ConsComercialIndustrialDe100a200 = 22,
        ConsComercialIndustrialDe200a300 = 23,
        ConsComercialIndustrialDe300a400 = 24,
        ConsComercialIndustrialDe400a500 = 25,
        ConsComercialIndustrialDe500a1000 = 26,
        ConsComercialIndustrialAcima1000 = 27,
        ConsOrgaoPublico = 80,
        OutrosTiposConsumoAte50 = 90,
        OutrosTiposConsumoDe50a100 = 91,
        OutrosTiposConsumoDe100a200 = 92,
        OutrosTiposConsumoDe200a300 = 93,
        OutrosTiposConsumoDe300a400 = 94,
        OutrosTiposConsumoDe400a500 = 95,
        OutrosTiposConsumoDe500a1000 = 96,
        OutrosTiposConsumoAcima1000 = 97,
        RegPorDocumentoFiscalEmitido = 99
    }
}
