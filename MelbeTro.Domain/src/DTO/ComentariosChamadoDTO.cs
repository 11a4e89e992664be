/*
 * One comment on a ticket: id, text, opening time, and the author's type as both an int code and a
 * display string.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ComentariosChamadoDTO
    {
        public long id { get; set; }
        public string descricao { get; set; }
        public DateTime dataabertura { get; set; }
        public int tipoUsuario { get; set; }
        /// <summary>
        /// Carried next to tipoUsuario but not derived from it, so callers must set both.
        /// </summary>
        public string descricaoTipoUsuario { get; set; }
    }
}
