/*
 * aes_id is a plain Int64 reading 0 when unset, while ses_id is nullable, so null is distinct from
 * 0.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class SetorEstoque
    {
        public Int64 aes_id { get; set; }
        public String ses_descricao { get; set; }
        public Boolean ses_ativo { get; set; }
        public Int64? ses_id { get; set; }
    }
}
