/*
 * Flat record of pej_ fields with the owning pes_id and emp_id; it has no collections or
 * behaviour.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class PessoaJuridicaDTO
    {
        public long pej_id { get; set; }
        public long pes_id { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaomunicipal { get; set; }
        public string pej_pessoacontato { get; set; }
        public string pej_emailpessoacontato { get; set; }
        /// <summary>
        /// Defaults to false, while the date beside it is nullable, so the two can be set
        /// independently.
        /// </summary>
        public bool pej_baixadoreceita { get; set; }
        public DateTime? pej_databaixasefaz { get; set; }
        public int emp_id { get; set; }
        /// <summary>
        /// pes_idestrangeiro is a plain string with no length or format check here.
        /// </summary>
        public string pes_idestrangeiro { get; set; }

    }
}
