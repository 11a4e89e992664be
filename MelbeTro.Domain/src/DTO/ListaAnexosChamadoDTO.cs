/*
 * Wraps one string, named like HelpDeskDTO.hlp_linksanexos, for list rows.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaAnexosChamadoDTO
    {
        public string hlp_linksanexos { get; set; }
    }
}
