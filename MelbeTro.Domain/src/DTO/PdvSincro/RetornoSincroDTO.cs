/*
 * Sync result made of a non-generic query of rows and a separate total.
 */
using System.Linq;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class RetornoSincroDTO
    {
        public IQueryable dados { get; set; }
        public int total { get; set; }
    }
}
