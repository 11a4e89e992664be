/*
 * Plain data carrier with no logic: ids, text fields and a list of AnexoChamadoDTO attachments.
 * The list is not created here, so anexos stays null until assigned.
 */
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO
{
    public class AberturaChamadoDTO
    {
        public int emp_id { get; set; }
        public long? loc_id { get; set; }
        public long usu_id { get; set; }
        public string descricao { get; set; }
        public string origem_ticket { get; set; }
        public string versaoPdv { get; set; }
        public string url { get; set; }
        public string ambiente { get; set; }
        public string dados_console { get; set; }
        public List<AnexoChamadoDTO> anexos { get; set; }
    }
}
