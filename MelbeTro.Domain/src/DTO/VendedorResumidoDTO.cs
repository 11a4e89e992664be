/*
 * Holds one ven_ record for a pes_id and loc_id with pes_nome flattened in; it has the ven_ set of
 * VendedorUsuarioDTO without usu_id and usu_nome.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
   public class VendedorResumidoDTO
    {

        public long ven_id { get; set; }
        public long pes_id { get; set; }
        public long loc_id { get; set; }
        public bool ven_ativo { get; set; }
        public bool ven_externo { get; set; }
        public decimal? ven_perccomissaoavista { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_consideradesconto { get; set; }
        /// <summary>
        /// ven_formacalculocomissao is int? and ven_formulacomissao a string; the percentage and
        /// discount fields are decimal?, so each can be null on its own.
        /// </summary>
        public int? ven_formacalculocomissao { get; set; }
        public string ven_formulacomissao { get; set; }

        public string pes_nome { get; set; }

    }
}
