/*
 * Holds one usu_ record for a loc_id together with lists of UsuarioAcesso, GrupoUsuario,
 * UsuarioGrupoUsuarioDTO and LocaisDTO.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class UsuarioDTO
    {
        public long loc_id { get; set; }

        public long usu_id { get; set; }

        public string usu_email { get; set; }

        public string usu_senha { get; set; }

        public string usu_nome { get; set; }

        public DateTime usu_datainclusao { get; set; }

        public bool usu_ativo { get; set; }

        /// <summary>
        /// usu_avatar is a byte array and is null when unset.
        /// </summary>
        public byte[] usu_avatar { get; set; }

        public string usu_hashalterasenha { get; set; }
        /// <summary>
        /// No constructor creates these lists, so all four stay null until a caller assigns them,
        /// unlike the lists in ClienteDTO.
        /// </summary>
        public List<UsuarioAcesso> UsuarioAcesso { get; set; }
        public List<GrupoUsuario> GrupoUsuario { get; set; }
        public List<UsuarioGrupoUsuarioDTO> UsuarioGrupoUsuario { get; set; }
        public List<LocaisDTO> Locais { get; set; }
    }
}
