/*
 * Two entity classes for client applications of the API. ApiClient holds the client id, the secret
 * stored as a hash plus its salt, an active flag, the inclusion and last-access dates and an
 * optional per-minute rate limit, and it may be tied to a Local. Each ApiClientEscopo links one
 * scope string to a client through apc_id, and these records make up that client's escopos
 * collection.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    // Aplicações clientes da API
    public class ApiClient
    {
        public long apc_id { get; set; }
        public Int32 emp_id { get; set; }
        public Int64? loc_id { get; set; }
        public String apc_nome { get; set; }
        public String apc_clientid { get; set; }
        /// <summary>
        /// Only the hash bytes and their salt are stored; the class has no field for the secret as
        /// text.
        /// </summary>
        public Byte[] apc_secrethash { get; set; }
        public Byte[] apc_secretsalt { get; set; }
        public Boolean apc_ativo { get; set; }
        public DateTime apc_datainclusao { get; set; }
        public DateTime? apc_ultimoacesso { get; set; }
        public Int32? apc_ratelimitporminuto { get; set; }

        public virtual Empresa empresa { get; set; }
        public virtual Local local { get; set; }
        public virtual ICollection<ApiClientEscopo> escopos { get; set; }
    }

    public class ApiClientEscopo
    {
        public long ace_id { get; set; }
        public long apc_id { get; set; }
        public String ace_escopo { get; set; }

        public virtual ApiClient apiclient { get; set; }
    }
}
