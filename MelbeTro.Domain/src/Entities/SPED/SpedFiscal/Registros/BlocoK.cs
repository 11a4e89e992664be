using System;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoK
{
    // EFD ICMS/IPI, bloco K: controle da produção e do estoque.
    // Fields are named after the layout's; a register that no builder fills has none.

    /// <summary>
    /// Registro K100: Período de apuração do ICMS/IPI.
    /// </summary>
    public class RegistroK100
    {
        public DateTime DtIni { get; set; }

        public DateTime DtFin { get; set; }
    }

    /// <summary>
    /// Registro K200: Estoque escriturado.
    /// </summary>
    public class RegistroK200
    {
        public DateTime DtEst { get; set; }

        public string CodItem { get; set; }

        public decimal Qtd { get; set; }

        public int IndEst { get; set; }
    }

    /// <summary>
    /// Registro K220: Outras movimentações internas entre mercadorias.
    /// </summary>
    public class RegistroK220
    {
    }
}
