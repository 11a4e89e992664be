/*
 * Holds one client telephone record as settable properties. psc_id and pes_id are nullable longs,
 * while Id and ClienteId are plain ints.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class ClienteTelefoneDTO
    {
        public int Id { get; set; }
        public Nullable<long> psc_id { get; set; }
        public int ClienteId { get; set; }
        public Nullable<long> pes_id { get; set; }
        public int tpt_id { get; set; }
        public string psc_numero { get; set; }
        public string psc_ramal { get; set; }
        /// <summary>
        /// Both flags read false until they are set.
        /// </summary>
        public bool psc_principal { get; set; }
        public string psc_observacao { get; set; }
        public bool psc_ativo { get; set; }
    }
}
