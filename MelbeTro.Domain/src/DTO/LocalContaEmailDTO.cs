/*
 * Holds one email account set up for a location, with credentials, per-purpose boolean switches
 * and the provider name. The constructor starts Provedores as an empty list, so it is not null
 * right after construction.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class LocalContaEmailDTO
    {
        public long cel_id { get; set; }
        public long loc_id { get; set; }
        public long pem_id { get; set; }
        public string cel_enderecoemail { get; set; }
        public string cel_usuario { get; set; }
        public string cel_senha { get; set; }

        public bool cel_vencimentoparcela { get; set; }
        public bool cel_cobranca { get; set; }
        public bool cel_nfe { get; set; }
        public bool cel_boleto { get; set; }
        public bool cel_promocao { get; set; }
        public bool cel_ativo { get; set; }
        public string pem_nomeprovedor { get; set; }

        public List<ProvedorEmailDTO> Provedores { get; set; }

        public LocalContaEmailDTO()
        {
            Provedores = new List<ProvedorEmailDTO>();
        }
    }
}
