/*
 * Holds one person as a flat, mutable record with no logic. Base fields sit beside both the pef_
 * and pej_ field groups and several optional role groups, so one object carries a whole joined
 * row.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class PessoaDTO
    {
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// pes_fisicajuridica is a plain int rather than an enum, so any integer is accepted and
        /// nothing here checks its range.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public string pes_idestrangeiro { get; set; }
        /// <summary>
        /// pef_id and pej_id are both nullable, so either group of fields, or both, can be empty in
        /// the same instance.
        /// </summary>
        public long? pef_id { get; set; }
        public string pef_cpf { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string pef_rg { get; set; }
        public long? pej_id { get; set; }
        public string pej_cnpj { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string psc_numero { get; set; }
        public string pem_email { get; set; }
        public string pee_numero { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string cep_cep { get; set; }
        public string cid_descricao { get; set; }
        public string est_sigla { get; set; }
        public string pse_codigobacen { get; set; }
        /// <summary>
        /// The cli_, for_, ven_, trn_, fun_ and mot_ groups each pair a nullable id with a nullable
        /// bool. A null flag means no value, which is distinct from false; only the cli_ and for_
        /// groups also carry a code.
        /// </summary>
        public long? cli_id { get; set; }
        public bool? cli_ativo { get; set; }
        public long? cli_codigo { get; set; }
        public long? for_id { get; set; }
        public bool? for_ativo { get; set; }
        public long? for_codigo { get; set; }
        public long? ven_id { get; set; }
        public bool? ven_ativo { get; set; }
        public long? trn_id { get; set; }
        public bool? trn_ativo { get; set; }
        public long? fun_id { get; set; }
        public bool? fun_ativo { get; set; }
        public long? mot_id { get; set; }
        public bool? mot_ativo { get; set; }
    }
}
