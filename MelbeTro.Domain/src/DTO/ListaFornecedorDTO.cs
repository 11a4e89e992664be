/*
 * Flat row for one listing entry that combines for_, pes_, pej_ and pef_ fields, with no child
 * lists or behaviour. The pej_ and pef_ ids are nullable, so a row can carry either set, or
 * neither.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaFornecedorDTO
    {
        public long for_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// Stored as an int code rather than a bool; the values it takes are set by whatever fills
        /// the row.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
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
        public bool for_ativo { get; set; }
        public long? pef_id { get; set; }
        public string pef_cpf { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string pef_rg { get; set; }
        /// <summary>
        /// Non-nullable long alongside the for_id key, so it reads 0 when unset.
        /// </summary>
        public long for_codigo { get; set; }
    }
}
