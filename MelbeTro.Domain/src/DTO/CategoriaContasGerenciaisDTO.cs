/*
 * Holds one category header with its ContaGerencialDTO children; the constructor starts the list
 * empty, so a new instance can be filled or iterated with no null check.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class CategoriaContasGerenciaisDTO
    {
        public CategoriaContasGerenciaisDTO()
        {
            // Only the constructor sets this, and the public setter can still assign null later.
            contasGerenciais = new List<ContaGerencialDTO>();
        }
        public long ctc_id { get; set; }
        public int emp_id { get; set; }
        public string ctc_descricao { get; set; }
        public List<ContaGerencialDTO> contasGerenciais { get; set; }
    }
}
