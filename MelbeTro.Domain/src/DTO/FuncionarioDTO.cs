/*
 * Holds one record as a flat set of properties grouped by prefix (fun_, pes_, pef_, pej_ and
 * others), plus six child lists of related DTOs. The only behaviour is the constructor, which
 * gives each list an empty instance, so code can fill or enumerate the lists right after
 * construction without a null check. Two properties carry a Dto attribute with a label string;
 * anything that reads that attribute lives outside this type.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class FuncionarioDTO
    {
        public long fun_id { get; set; }
        /// <summary>
        /// The Dto attribute attaches the label "Ativo" to this flag. The bool is false when
        /// nothing sets it.
        /// </summary>
        [Dto("Ativo")]
        public bool fun_ativo { get; set; }
        /// <summary>
        /// Nullable, so "no value" stays distinct from zero. The same holds for the other nullable
        /// decimals, dates and ids in this type.
        /// </summary>
        public decimal? fun_valorcustohora { get; set; }
        public decimal? fun_valorcustomes { get; set; }
        public DateTime? fun_dataadmissao { get; set; }
        public DateTime? fun_datademissao { get; set; }
        public int? fun_codigonafolha { get; set; }
        public long? fun_supervisor { get; set; }
        public long pes_id { get; set; }
        [Dto("Nome")]
        public string pes_nome { get; set; }
        public string pef_apelido { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_nomemae { get; set; }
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
        /// <summary>
        /// Non-nullable, so an unset instance reads 0 here, and DateTime.MinValue in
        /// pes_datainclusao, rather than null.
        /// </summary>
        public int emp_id { get; set; }
        public DateTime pes_datainclusao { get; set; }
        public bool pes_ativa { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public int? ecv_id { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        /// <summary>
        /// Declared as a non-nullable int, so an instance with no pej_ data still reports 0 here.
        /// </summary>
        public int pej_id { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaomunicipal { get; set; }
        public string pej_pessoacontato { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public bool pej_baixadoreceita { get; set; }
        public DateTime? pej_databaixasefaz { get; set; }
        public string pej_uf { get; set; }
        /// <summary>
        /// These lists start empty from the constructor, but their public setters still allow null
        /// to be assigned later.
        /// </summary>
        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaOcupacaoDTO> Ocupacoes { get; set; }
        public List<PessoaNacionalidadeDTO> Nacionalidades { get; set; }
        public List<PessoaOutroContatoDTO> outrosContatos { get; set; }
        public FuncionarioDTO()
        {
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            Ocupacoes = new List<PessoaOcupacaoDTO>();
            Nacionalidades = new List<PessoaNacionalidadeDTO>();
            outrosContatos = new List<PessoaOutroContatoDTO>();
        }
    }
}
