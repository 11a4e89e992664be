/*
 * Holds the data for opening a chamado from the PDV: a description, the PDV version and
 * attachments.
 */
using MelbeTro.Domain.DTO;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AberturaChamadoPdvDTO
    {
        public string descricao { get; set; }
        public string versaoPdv { get; set; }
        public List<AnexoChamadoDTO> anexos { get; set; }
    }
}
