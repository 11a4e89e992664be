/*
 * Flat row of ids, flags and counts. The DateTime members are non-nullable, so an unset
 * lcp_validadeplano reads as DateTime.MinValue and compares earlier than any real date.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class LocalPlanoUsuarioDTO
    {
        public Int64 lcp_id { get; set; }
        public int pla_id { get; set; }
        public Int64 loc_id { get; set; }
        public bool lcp_ativo { get; set; }
        public bool lcp_periodoteste { get; set; }
        public DateTime lcp_datainclusao { get; set; }
        public DateTime lcp_validadeplano { get; set; }
        public int lcp_numeropdvs { get; set; }
        public int lcp_periodoassinatura { get; set; }
    }
}
