/*
 * Price list header. Only ltp_consideradescontopgto has an initializer, so a new instance starts
 * false there but null in ltp_principal and in the nullable dates.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ListaPrecoPdvDTO
    {
        public long ltp_id { get; set; }
        public Nullable<long> loc_id { get; set; }
        public string ltp_nome { get; set; }
        public Nullable<DateTime> ltp_datainicial { get; set; }
        public Nullable<DateTime> ltp_datafinal { get; set; }
        public Nullable<bool> ltp_principal { get; set; }
        public Nullable<bool> ltp_consideradescontopgto { get; set; } = false;                
    }
}
