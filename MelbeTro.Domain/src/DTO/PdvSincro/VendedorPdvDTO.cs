/*
 * Seller record for PDV sync. Its bool flags default to false, while the maximum discount and
 * usu_id may be null.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class VendedorPdvDTO
    {
        public long ven_id { get; set; }
        public long loc_id { get; set; }
        public string ven_nome { get; set; }
        public bool ven_externo { get; set; }
        public bool ven_consideradesconto { get; set; }
        public Nullable<decimal> ven_maximodesconto { get; set; }
        public bool ven_ativo { get; set; }
        public Nullable<long> usu_id { get; set; }
    }
}
