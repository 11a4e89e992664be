/*
 * Legal restriction on a vehicle. NaoHa (0) means none, and the XmlEnum codes equal the values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum RestricaoVeiculo
    {
        [XmlEnum("0"), Description("Não há")]
        NaoHa = 0,
        [XmlEnum("1"), Description("Alienação fiduciária")]
        AlienacaoFiduciaria = 1,
        [XmlEnum("2"), Description("Arrendamento mercantil")]
        ArrendamentoMercantil = 2,
        [XmlEnum("3"), Description("Reserva de domínio")]
        ReservaDominio = 3,
        [XmlEnum("4"), Description("Penhor de veículos")]
        PenhorVeiculos = 4,
        /// <summary>
        /// Outras is 9 and codes 5 to 8 are unused, so a range check that stops at 4 would reject
        /// it.
        /// </summary>
        [XmlEnum("9"), Description("Outras")]
        Outras = 9
    }
}
