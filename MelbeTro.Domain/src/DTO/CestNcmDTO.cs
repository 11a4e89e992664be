/*
 * Holds a string id and description, an int cen_id and an NCM value; only cen_id has a public
 * setter.
 */
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.DTO
{
    public class CestNcmDTO
    {
        /// <summary>
        /// Private setter with no constructor or method here assigning it, so it keeps its default
        /// unless it is set through reflection.
        /// </summary>
        public string cet_id { get; private set; }
        public string cet_descricao { get; private set; }
        public int cen_id { get; set; }
        public NCM cen_ncm { get; private set; }
    }
}
