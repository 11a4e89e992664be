/*
 * Holds the access flag for one page and its list of finer permissions; the constructor requires
 * the page name, defaults access to false and starts permissoes empty.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class PermissaoPaginasDTO
    {
        public string pagina { get; set; }
        public bool acesso { get; set; }
        public List<PermissoesPaginaDTO> permissoes { get; set; }

        public PermissaoPaginasDTO(string _nomePagina, bool _acesso = false)
        {
            pagina = _nomePagina;
            acesso = _acesso;
            permissoes = new List<PermissoesPaginaDTO>();
        }
    }
}
