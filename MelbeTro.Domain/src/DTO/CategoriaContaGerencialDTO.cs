/*
 * Pairs one category (ctc_id, emp_id, description) with a list of DreDTO entries, and the
 * constructor makes sure that list starts empty rather than null.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class CategoriaContaGerencialDTO
    {
        /// <summary>
        /// Creating the list here lets callers Add at once without a null check, though the public
        /// setter can still replace it with null.
        /// </summary>
        public CategoriaContaGerencialDTO()
        {
            dr = new List<DreDTO>();
        }
        public long ctc_id { get; set; }
        public int emp_id { get; set; }
        public string ctc_descricao { get; set; }
        public List<DreDTO> dr { get; set; }
    }
}
