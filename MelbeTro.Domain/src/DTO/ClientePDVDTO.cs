/*
 * Flattens one customer for a point-of-sale record: ids, name, person type, tax documents, a
 * no-fiscal-data flag, state registration and address. Every document and address field is a
 * string, including cid_ibge, so nothing here checks format or presence.
 */
using System;

namespace MelbeTro.Domain.DTO
{
   public class ClientePDVDTO 
   {
        /// <summary>
        /// A nullable int separate from pes_id and cli_id; the class does not relate it to either.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public long cli_id { get; set; }
        public DateTime cli_dataalteracao { get; set; }
        /// <summary>
        /// An int code; the class does not say which value selects pef_cpf or pej_cnpj, and both
        /// may be filled.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string psc_numero { get; set; }
        /// <summary>
        /// Three-state flag, so null must be handled apart from false.
        /// </summary>
        public Nullable<bool> cli_naogerardadosfiscais { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_uf { get; set; }
        public string pee_bairro { get; set; }
        public string pee_cidade { get; set; }
        public string pee_cep { get; set; }
        public string cid_ibge { get; set; }
    }
}
