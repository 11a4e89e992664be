/*
 * Holds comment and attachment lists. The constructor makes both empty, so a new instance never
 * exposes a null list.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ListaChamadosDTO
    {
        public List<ComentariosChamadoDTO> listaComentarios { get; set; }
        public List<ListaAnexosChamadoDTO> listaAnexos { get; set; }

        public ListaChamadosDTO()
        {
            listaComentarios = new List<ComentariosChamadoDTO>();
            listaAnexos = new List<ListaAnexosChamadoDTO>();
        }
    }
}
