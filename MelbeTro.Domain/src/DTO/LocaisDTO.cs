/*
 * Flat record of loc_ fields and a list of UsuarioAcesso entities, which the constructor starts
 * empty.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class LocaisDTO
    {
        public LocaisDTO()
        {
            UsuarioAcesso = new List<UsuarioAcesso>();
        }

        public long loc_id { get; set; }
        public int emp_id { get; set; }
        public string loc_codigo { get; set; }
        public string loc_descricao { get; set; }
        public string loc_cnpj { get; set; }
        public bool loc_ativo { get; set; }
        public bool loc_centrodistribuicao { get; set; }
        /// <summary>
        /// Holds entity objects from MelbeTro.Domain.Entities directly, not DTOs, so any change to
        /// that entity also changes this shape.
        /// </summary>
        public List<UsuarioAcesso> UsuarioAcesso { get; set; }
    }


}
