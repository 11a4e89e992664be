/*
 * Holds one psc_ phone entry with its tpt_ type description and icon fields flattened in.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class PessoaTelefoneDTO
    {
        public long psc_id { get; set; }

        public int tpt_id { get; set; }

        [Dto("Telefone")]
        public string psc_numero { get; set; }

        public string psc_ramal { get; set; }

        public bool psc_principal { get; set; }

        public string psc_observacao { get; set; }

        public bool psc_ativo { get; set; }

        public string tpt_descricao { get; set; }

        public string tpt_icone { get; set; }
        public string tpt_iconecor { get; set; }
        /// <summary>
        /// pes_id and psc_whatsapp are nullable, so psc_whatsapp has three states (true, false,
        /// null) where psc_principal and psc_ativo have only two.
        /// </summary>
        public Nullable<long> pes_id { get; set; }
        public Nullable<bool> psc_whatsapp { get; set; }
    }
}
