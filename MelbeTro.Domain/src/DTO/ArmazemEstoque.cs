/*
 * Holds a warehouse record with address strings, an active flag and its SetorEstoque list, which
 * is null until assigned.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class ArmazemEstoque
    {
        public long? aes_id { get; set; }

        public long loc_id { get; set; }

        public string aes_descricao { get; set; }

        public string aes_endereco { get; set; }

        public string aes_bairro { get; set; }

        public string aes_numero { get; set; }

        public bool aes_ativo { get; set; }

        public List<SetorEstoque> setor { get; set; }
    }
}
