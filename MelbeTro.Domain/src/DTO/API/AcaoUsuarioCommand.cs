/*
 * Carries one user action for the API: an enum kind, a title and a description, with no
 * validation.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.DTO.API
{
    public class AcaoUsuarioCommand
    {
        public TipoAcaoUsuario aco_tipoacao { get; set; }
        public string aco_titulo { get; set; }
        public string aco_descricao { get; set; }
    }
}
