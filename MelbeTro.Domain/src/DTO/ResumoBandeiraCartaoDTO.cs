/*
 * Groups ResumoRecebimentoCartaoDTO rows under one bce_id and bnd_nome; the constructor creates
 * recebimentos empty so rows can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ResumoBandeiraCartaoDTO
    {
        public Int64 bce_id { get; set; }
        public string bnd_nome { get; set; }
        public List<ResumoRecebimentoCartaoDTO> recebimentos { get; set; }

        public ResumoBandeiraCartaoDTO()
        {
            recebimentos = new List<ResumoRecebimentoCartaoDTO>();
        }
    }
}
