using System;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoH
{
    // EFD ICMS/IPI, bloco H: inventário físico.
    // Fields are named after the layout's; a register that no builder fills has none.

    /// <summary>
    /// Registro H005: Totais do inventário.
    /// </summary>
    public class RegistroH005
    {
        public DateTime DtInv { get; set; }

        public decimal VlInv { get; set; }

        public int MotInv { get; set; }
    }

    /// <summary>
    /// Registro H010: Inventário.
    /// </summary>
    public class RegistroH010
    {
        public string CodItem { get; set; }

        public string Unid { get; set; }

        public decimal Qtd { get; set; }

        public decimal VlUnit { get; set; }

        public decimal VlItem { get; set; }

        public int IndProp { get; set; }

        public string CodCta { get; set; }
    }

    /// <summary>
    /// Registro H020: Informação complementar do inventário.
    /// </summary>
    public class RegistroH020
    {
    }
}
