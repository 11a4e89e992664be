/*
 * Holds one uac_ entry for a usu_id and loc_id: uac_dia plus start and end DateTime values, both
 * non-nullable, so unset ones read as DateTime.MinValue.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class UsuarioAcessosDTO
    {
        public int loc_id { get; set; }

        public int uac_dia { get; set; }

        public int uac_id { get; set; }

        public int usu_id { get; set; }

        public DateTime uac_horainicial { get; set; }

        public DateTime uac_horafinal { get; set; }
    }
}
