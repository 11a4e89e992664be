/*
 * Holds one record as a flat set of ven_, usu_, pes_ and pef_ fields plus seven child lists,
 * including Regioes of RegiaoVendaDTO. The constructor gives every list an empty instance, so
 * callers can add to the lists at once. Two properties carry Dto labels, "Ativo" and "Nome".
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class VendedorDTO
    {
        public long ven_id { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// Nullable, so a record may exist with no usu_ link.
        /// </summary>
        public long? usu_id { get; set; }
        public string usu_nome { get; set; }
        [Dto("Ativo")]
        public bool ven_ativo { get; set; }
        public bool ven_externo { get; set; }
        /// <summary>
        /// Three nullable decimals, so an unset percentage or limit is null rather than 0.
        /// </summary>
        public decimal? ven_perccomissaoavista { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_consideradesconto { get; set; }
        /// <summary>
        /// ven_formulacomissao is free text and ven_formacalculocomissao is a nullable int code;
        /// nothing in this type ties the two together.
        /// </summary>
        public string ven_formulacomissao { get; set; }
        public int? ven_formacalculocomissao { get; set; }
        public long pes_id { get; set; }
        [Dto("Nome")]
        public string pes_nome { get; set; }
        public string pef_apelido { get; set; }
        public long? pef_id { get; set; }
        public string pef_sexo { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public string pef_rguf { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public string pef_cpf { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string psc_numero { get; set; }
        public string pem_email { get; set; }
        public string pee_numero { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string cep_cep { get; set; }
        public int? cid_id { get; set; }
        public string cid_descricao { get; set; }
        public int? est_id { get; set; }
        public string est_sigla { get; set; }
        public int? cbo_id { get; set; }
        public int emp_id { get; set; }
        /// <summary>
        /// Non-nullable, so unset values read DateTime.MinValue here and false in pes_ativa.
        /// </summary>
        public DateTime pes_datainclusao { get; set; }
        public bool pes_ativa { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public int? ecv_id { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaOcupacaoDTO> Ocupacoes { get; set; }
        /// <summary>
        /// Of the DTOs here, only this one carries a Regioes list, and it too starts empty.
        /// </summary>
        public List<RegiaoVendaDTO> Regioes { get; set; }
        public List<PessoaNacionalidadeDTO> Nacionalidades { get; set; }
        public List<PessoaOutroContatoDTO> outrosContatos { get; set; }
        public VendedorDTO()
        {
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            Ocupacoes = new List<PessoaOcupacaoDTO>();
            Nacionalidades = new List<PessoaNacionalidadeDTO>();
            outrosContatos = new List<PessoaOutroContatoDTO>();
            Regioes = new List<RegiaoVendaDTO>();
        }
    }
}
