/*
 * Groups ResumoRecebimentoCartaoDTO rows under one bce_id and bnd_nome; the constructor starts
 * recebimentos empty so it can be appended to directly.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ResumoBandeiraCartaoDTO
    {
        public long bce_id { get; set; }
        public string bnd_nome { get; set; }
        public List<ResumoRecebimentoCartaoDTO> recebimentos { get; set; }
     
        public ResumoBandeiraCartaoDTO()
        {
            recebimentos = new List<ResumoRecebimentoCartaoDTO>();
        }
    }

}
