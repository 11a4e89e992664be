using System.Collections.Generic;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.DTO.API
{
    public class Ncm
    {
        public long? ncm_id { get; set; }
        public NCM ncm_codigo { get; set; }
        public string ncm_extipi { get; set; }
        public string ncm_descricao { get; set; }
        public decimal? ncm_percentual { get; set; }
        public string cip_entrada { get; set; }
        public string cip_saida { get; set; }
        public List<MvaOrigemDestino> listaMvaOrigemDestino { get; set; }
    }
}
