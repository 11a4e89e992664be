/*
 * An acesso flag for one controller and metodo pair, with an optional ordem.
 */
namespace MelbeTro.Domain.DTO
{
    public class PermissoesPaginaDTO
    {
        public string controller { get; set; }
        public string metodo { get; set; }
        public bool acesso { get; set; }
        public string ordem { get; set; }

        /// <summary>
        /// There is no parameterless constructor. For example, new PermissoesPaginaDTO("A", "B")
        /// gives ordem null and acesso false.
        /// </summary>
        public PermissoesPaginaDTO(string _controller, string _metodo, string _ordem = null, bool _acesso = false)
        {
            controller = _controller;
            metodo = _metodo;
            acesso = _acesso;
            ordem = _ordem;
        }
    }  

   
}
