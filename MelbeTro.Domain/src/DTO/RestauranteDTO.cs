/*
 * Flattened restaurant record: rating, type, active and meal flags, buffet and per-kilo prices and
 * the restaurant's own dates sit beside the linked person's fields. It also holds natural-person
 * and legal-entity data, one main contact and address, and full contact lists. No field is
 * validated. Nullable fields stay null when absent, while bool, int, decimal and DateTime fields
 * default to false, 0 and DateTime.MinValue. Only the constructor holds code.
 */
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO
{
    public class RestauranteDTO
    {
        public long res_id { get; set; }
        public int? pes_id { get; set; }
        public int emp_id { get; set; }
        public int res_notaavaliacao { get; set; }
        public int res_tipo { get; set; }
        public bool res_ativo { get; set; }
        public bool res_cafemanha { get; set; }
        public bool res_almoco { get; set; }
        public bool res_janta { get; set; }
        public System.DateTime res_datainclusao { get; set; }
        /// <summary>
        /// Unlike pes_dataalteracao, both restaurant dates are non-nullable, so an unset one reads
        /// as DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime res_dataalteracao { get; set; }
        public decimal res_preco_buffetlivre { get; set; }
        public decimal res_preco_kg { get; set; }
        public string pes_nome { get; set; }
        public string psc_numero { get; set; }
        public string psc_ramal { get; set; }
        /// <summary>
        /// Nullable, and nothing in this class links it to the pef_ and pej_ groups below. Either
        /// group, both or neither may be filled.
        /// </summary>
        public int? pes_fisicajuridica { get; set; }
        public System.DateTime pes_datainclusao { get; set; }
        public bool pes_ativa { get; set; }
        public System.DateTime? pes_dataalteracao { get; set; }

        /*PESSOA FISICA*/
        public long? pef_id { get; set; }
        public System.DateTime? pef_dataalteracao { get; set; }
        public string pef_cpf { get; set; }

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
        public string out_descricao { get; set; }
        public string cid_descricao { get; set; }
        public string est_sigla { get; set; }
        public int tpt_id { get; set; }
        public int tpe_id { get; set; }
        public int pse_id { get; set; }

        /*CONTATOS*/        
        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaOutroContatoDTO> OutrosContatos { get; set; }

        /// <summary>
        /// Starts all four contact lists empty so callers can Add without a null check. A setter
        /// can still swap any list for null later.
        /// </summary>
        public RestauranteDTO()
        {
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            OutrosContatos = new List<PessoaOutroContatoDTO>();
        }
    }
}
