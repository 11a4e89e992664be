/*
 * Phone record whose type id sits both in tpt_id and in the nested TipoTelefone tpt; both are
 * plain Int32, so an unset value reads 0, and nothing keeps the two equal.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaTelefone
    {
        public Int64? psc_id { get; set; }
        public Int64 pes_id { get; set; }
        public String psc_numero { get; set; }
        public String psc_ramal { get; set; }
        public Boolean psc_principal { get; set; }
        public String psc_observacao { get; set; }
        public Boolean psc_ativo { get; set; }
        public Int32 tpt_id { get; set; }
        /// <summary>
        /// psc_whatsapp alone among the flags is nullable, so it can stay null.
        /// </summary>
        public Boolean? psc_whatsapp { get; set; }
        public TipoTelefone tpt { get; set; }
    }

    public class TipoTelefone
    {
        public Int32 tpt_id { get; set; }
    }
}
