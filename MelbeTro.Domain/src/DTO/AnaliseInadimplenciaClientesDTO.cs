/*
 * Per-location record holding identifying strings and decimal amounts split into age buckets (not
 * yet due, up to 30 through 180 days, above 180), plus Vencidos, Total and Acima indicator fields.
 * The class computes nothing, so the totals and indicators match the buckets only if the code that
 * fills them makes them match. Every decimal defaults to 0.
 */
namespace MelbeTro.Domain.DTO
{
    public class AnaliseInadimplenciaClientesDTO
    {
        public string CodigoLocal { get; set; }
        public string NomeLocal { get; set; }
        public string CnpjLocal { get; set; }
        public decimal Vlr_AVencer { get; set; }
        public decimal Vlr_Ate30dias { get; set; }
        public decimal Vlr_Ate60dias { get; set; }
        public decimal Vlr_Ate90dias { get; set; }
        public decimal Vlr_Ate120dias { get; set; }
        public decimal Vlr_Ate150dias { get; set; }
        public decimal Vlr_Ate180dias { get; set; }
        public decimal Vlr_Acima180dias { get; set; }
        public decimal Vlr_Vencidos { get; set; }
        public decimal Vlr_Total { get; set; }
        public decimal Vlr_Indicador_Acima30dias { get; set; }
        public decimal Vlr_Indicador_Acima60dias { get; set; }
        public decimal Vlr_Indicador_Acima90dias { get; set; }
        public decimal Vlr_Indicador_Acima120dias { get; set; }
        public decimal Vlr_Indicador_Acima150dias { get; set; }
        public decimal Vlr_Indicador_Acima180dias { get; set; }
    }
}
