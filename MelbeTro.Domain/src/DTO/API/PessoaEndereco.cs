/*
 * An address record that keeps several ids both as flat fields and inside nested Pais, Cidade_info
 * and TipoEndereco references; no member keeps these copies in step.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaEndereco
    {
        public Pais pais { get; set; }
        /// <summary>
        /// cep, cep_cep and cep_id are three separate members; setting one leaves the others as
        /// they were.
        /// </summary>
        public String cep { get; set; }
        public String cep_cep { get; set; }
        public String bairro { get; set; }
        public String logradouro { get; set; }
        /// <summary>
        /// tpe_id here and tipoEndereco.tpe_id are both nullable Int32 and are stored
        /// independently.
        /// </summary>
        public Int32? tpe_id { get; set; }
        public String pee_complemento { get; set; }
        public String pee_localreferencia { get; set; }
        public Boolean pee_ativo { get; set; }
        public String pee_numero { get; set; }
        public Boolean pee_enderecoprincipal { get; set; }
        public String pee_latitude { get; set; }
        public String pee_longitude { get; set; }
        public String pie_inscricaoestadual { get; set; }
        public Boolean pie_ativa { get; set; }
        public String nomeEstadoEstrangeiro { get; set; }
        public String siglaEstadoEstrangeiro { get; set; }

        /// <summary>
        /// Every id in this block is nullable, so null is distinct from 0.
        /// </summary>
        public Int64? bai_id { get; set; }
        public String bai_nome { get; set; }
        public Int32? cep_id { get; set; }
        public Int64? pes_id { get; set; }
        public Int64? lcd_id { get; set; }
        public Int64? pee_id { get; set; }
        public Int64? cid_id { get; set; }
        public String cid_descricao { get; set; }
        public String uf { get; set; }
        public String log_logradouro { get; set; }
        public Cidade_info cidade_info { get; set; }
        public TipoEndereco tipoEndereco { get; set; }
    }

    public class TipoEndereco
    {
        public Int32? tpe_id { get; set; }
    }

}
