/*
 * Pairs a usu_id with a gru_id; both are int here, while UsuarioDTO types usu_id as long.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class UsuarioGrupoUsuarioDTO
    {
        public int usu_id { get; set; }
        public int gru_id { get; set; }
    }
}
