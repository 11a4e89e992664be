/*
 * Groups ContaGerencialDTO records under one dre_id; the constructor starts conta empty so entries
 * can be added straight away.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class DreDTO
    {
        public DreDTO()
        {
            conta = new List<ContaGerencialDTO>();
        }

        public long dre_id { get; set; }
        public string dre_descricao { get; set; }
        public List<ContaGerencialDTO> conta { get; set; }
    }
}
