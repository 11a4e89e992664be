/*
 * Holds one flattened client row: instead of ClienteDTO's lists it carries a single psc_numero,
 * pem_email, pee_numero and address fields, plus tar_ and rcf_ values in the same row.
 */
using System;

namespace MelbeTro.Domain.DTO
{
   public class ListaClienteDTO
    {
        public long cli_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public int pes_fisicajuridica { get; set; }
        /// <summary>
        /// pef_id and pej_id are long? here although ClienteDTO types them as long, so either may
        /// be null in a row.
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
        public bool cli_ativo { get; set; }
        public long cli_codigo { get; set; }
        public bool pes_orgaopublico { get; set; }
        public bool cli_vendasomenteavista { get; set; }
        public bool cli_clientecontribuinteicms { get; set; }
        /// <summary>
        /// tar_id, tar_percentuaretencao and rcf_definicaomercadoria are non-nullable, so an absent
        /// value arrives as 0 rather than null.
        /// </summary>
        public int tar_id { get; set; }
        public string tar_descricao { get; set; }
        public decimal tar_percentuaretencao { get; set; }
        public int rcf_definicaomercadoria { get; set; }
        public bool cli_calcularetencao { get; set; }
    }
}
