/*
 * Holds one address entry: its own pee_ values, the tpe_ type with icon fields, the log_, cep_,
 * bai_, cid_ and est_ parts, a pie_ registration and pse_ values, all in one flat object.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class PessoaEnderecoDTO
    {
        public long pee_id { get; set; }

        /// <summary>
        /// bai_id and cid_id are nullable while log_id, lcd_id and tpe_id are not, so only the
        /// first two can be null.
        /// </summary>
        public Nullable<long> bai_id { get; set; }

        public int tpe_id { get; set; }

        public long pes_id { get; set; }

        public int lcd_id { get; set; }

        public string pee_complemento { get; set; }

        public string pee_localreferencia { get; set; }

        public bool pee_ativo { get; set; }

        public bool pee_enderecoprincipal { get; set; }

        public string pee_numero { get; set; }

        public string pee_latitude { get; set; }

        public string pee_longitude { get; set; }

        public string tpe_descricao { get; set; }

        public string tpe_icone { get; set; }

        public string tpe_iconecor { get; set; }

        public int log_id { get; set; }

        [Dto("Logradouro")]
        public string log_logradouro { get; set; }

        /// <summary>
        /// logradouro, cep and bairro sit beside log_logradouro, cep_cep and bai_nome as separate
        /// properties; nothing in the class copies one into the other, so each of a pair must be
        /// filled on its own.
        /// </summary>
        public string logradouro { get; set; }

        [Dto("Cep")]
        public string cep_cep { get; set; }

        public string cep { get; set; }

        public string bai_nome { get; set; }
        public string bairro { get; set; }

        public int? cid_id { get; set; }

        [Dto("Cidade")]
        public string cid_nome { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }

        public string est_nome { get; set; }

        public string pie_inscricaoestadual { get; set; }

        public bool pie_ativa { get; set; }

        public int pse_id { get; set; }

        public string pse_nome { get; set; }

        public string pse_codigobacen { get; set; }
    }
}
