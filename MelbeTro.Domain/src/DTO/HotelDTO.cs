/*
 * Flattened hotel record: hotel prices, rating and category sit beside the linked person's fields,
 * legal-entity data, one main contact and address, and full contact lists. All scalars are plain
 * auto-properties with no validation. Nullable ones stay null when absent, while bool, int and
 * DateTime fields fall back to false, 0 and DateTime.MinValue. Only the constructor holds code.
 */
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO
{
    public class HotelDTO
    {
        public long hot_id { get; set; }
        public int? pes_id { get; set; }
        public int emp_id { get; set; }
        public decimal? hot_preco_standard { get; set; }
        public decimal? hot_preco_duplo { get; set; }
        public decimal? hot_preco_triplo { get; set; }
        public int? hot_nota_avaliacao { get; set; }
        public int? hot_tipo_categoria { get; set; }
        public bool hot_ativo { get; set; }
        public string pes_nome { get; set; }
        public string psc_numero { get; set; }
        public string psc_ramal { get; set; }
        public System.DateTime pes_datainclusao { get; set; }
        public bool pes_ativo { get; set; }
        public System.DateTime? pes_dataalteracao { get; set; }

        /*PESSOA JURIDICA*/
        public long? pej_id { get; set; }
        public string pej_cnpj { get; set; }
        public bool pej_baixadoreceita { get; set; }
        public System.DateTime? pej_databaixasefaz { get; set; }
        public string pej_uf { get; set; }
        public int? est_id { get; set; }
        public string pes_idestrangeiro { get; set; }

        /*INFORMAÇÕES DE CONTATO PRINCIPAL*/
        public string pem_email { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string cep_cep { get; set; }
        public string pee_latitude { get; set; }
        public string pee_longitude { get; set; }
        public string out_descricao { get; set; }
        public string cid_descricao { get; set; }
        public string est_sigla { get; set; }
        /// <summary>
        /// These ids are non-nullable, so a missing value reads as 0 and can't be told apart from
        /// an explicit 0.
        /// </summary>
        public int tpt_id { get; set; }
        public int tpe_id { get; set; }
        public int pse_id { get; set; }

        /*CONTATOS*/
        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaOutroContatoDTO> OutrosContatos { get; set; }

        /// <summary>
        /// Starts all four contact lists empty so callers can Add without a null check. Any setter
        /// can still replace a list with null afterwards.
        /// </summary>
        public HotelDTO()
        {
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            OutrosContatos = new List<PessoaOutroContatoDTO>();
        }
    }
}
