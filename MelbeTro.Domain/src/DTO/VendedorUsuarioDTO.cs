/*
 * Carries the ven_ fields of VendedorResumidoDTO plus a usu_id and usu_nome in one flat object.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class VendedorUsuarioDTO
    {

        public long ven_id { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// usu_id is long?, so it may be null while ven_id and pes_id, as plain longs, default to
        /// 0.
        /// </summary>
        public long? usu_id { get; set; }
        public string usu_nome { get; set; }
        public bool ven_ativo { get; set; }
        public bool ven_externo { get; set; }
        public decimal? ven_perccomissaoavista { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_consideradesconto { get; set; }
        public string ven_formulacomissao { get; set; }
        public int? ven_formacalculocomissao { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }

    }
}
