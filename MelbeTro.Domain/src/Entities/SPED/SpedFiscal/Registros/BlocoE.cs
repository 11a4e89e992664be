using System;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE
{
    // EFD ICMS/IPI, bloco E: apuração do ICMS e do IPI.
    // Fields are named after the layout's; a register that no builder fills has none.

    /// <summary>
    /// Registro E100: Período da apuração do ICMS.
    /// </summary>
    public class RegistroE100
    {
        public DateTime DT_INI { get; set; }

        public DateTime DT_FIN { get; set; }
    }

    /// <summary>
    /// Registro E110: Apuração do ICMS, operações próprias.
    /// </summary>
    public class RegistroE110
    {
        public decimal VL_TOT_DEBITOS { get; set; }

        public decimal VL_AJ_DEBITOS { get; set; }

        public decimal VL_TOT_AJ_DEBITOS { get; set; }

        public decimal VL_TOT_CREDITOS { get; set; }

        public decimal VL_AJ_CREDITOS { get; set; }

        public decimal VL_TOT_AJ_CREDITOS { get; set; }

        public decimal VL_SLD_APURADO { get; set; }

        public decimal VL_ICMS_RECOLHER { get; set; }

        public decimal VL_SLD_CREDOR_TRANSPORTAR { get; set; }
    }

    /// <summary>
    /// Registro E116: Obrigações do ICMS recolhido ou a recolher, operações próprias.
    /// </summary>
    public class RegistroE116
    {
        public string CodOr { get; set; }

        public decimal VlOr { get; set; }

        public DateTime DtVcto { get; set; }

        public string CodRec { get; set; }

        public string IndProc { get; set; }

        public string MesRef { get; set; }
    }

    /// <summary>
    /// Registro E300: Período de apuração do ICMS diferencial de alíquota e FCP (UF origem/destino, EC 87/15).
    /// </summary>
    public class RegistroE300
    {
        public string Uf { get; set; }

        public DateTime DtIni { get; set; }

        public DateTime DtFin { get; set; }
    }

    /// <summary>
    /// Registro E310: Apuração do ICMS diferencial de alíquota e FCP (EC 87/15).
    /// </summary>
    public class RegistroE310
    {
        public decimal VlSldDevAntDifal { get; set; }

        public decimal VlTotDebitosDifal { get; set; }

        public decimal VlRecol { get; set; }
    }

    /// <summary>
    /// Registro E311: Ajuste/benefício/incentivo da apuração do ICMS diferencial de alíquota (EC 87/15).
    /// </summary>
    public class RegistroE311
    {
    }

    /// <summary>
    /// Registro E312: Informações adicionais dos ajustes da apuração do ICMS diferencial de alíquota (EC 87/15).
    /// </summary>
    public class RegistroE312
    {
    }

    /// <summary>
    /// Registro E313: Informações adicionais dos ajustes da apuração do ICMS diferencial de alíquota, identificação dos documentos fiscais (EC 87/15).
    /// </summary>
    public class RegistroE313
    {
    }

    /// <summary>
    /// Registro E316: Obrigações recolhidas ou a recolher do ICMS diferencial de alíquota e FCP (EC 87/15).
    /// </summary>
    public class RegistroE316
    {
    }
}
