/*
 * Flattens res_ columns with pes_, pef_, pej_ and flat contact and address columns into one
 * object, and also carries lists of PessoaTelefone, PessoaEmail, PessoaEndereco and
 * PessoaOutroContato entries. It has the same kind of flat-plus-lists layout as Hotel but holds
 * both pef_ and pej_ groups. No member decides which group applies or keeps the flat columns in
 * step with the lists.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Restaurante
    {
        public long res_id { get; set; }

        /// <summary>
        /// pes_id is a nullable int here, whereas Hotel.pes_id is a nullable long, so copying from
        /// Hotel needs an explicit cast.
        /// </summary>
        public Nullable<int> pes_id { get; set; }

        public int emp_id { get; set; }

        /// <summary>
        /// res_notaavaliacao and res_tipo are plain ints defaulting to 0, unlike Hotel's nullable
        /// rating and category.
        /// </summary>
        public int res_notaavaliacao { get; set; }

        public int res_tipo { get; set; }

        public bool res_ativo { get; set; }

        public bool res_cafemanha { get; set; }

        public bool res_almoco { get; set; }

        public bool res_janta { get; set; }

        public string res_site { get; set; }

        /// <summary>
        /// res_datainclusao and res_dataalteracao are non-nullable, so an unset value is
        /// DateTime.MinValue, not null.
        /// </summary>
        public System.DateTime res_datainclusao { get; set; }

        public System.DateTime res_dataalteracao { get; set; }

        /// <summary>
        /// Both prices are non-nullable decimals, so 0 and a missing value look the same.
        /// </summary>
        public decimal res_preco_buffetlivre { get; set; }

        public decimal res_preco_kg { get; set; }

        public string pes_nome { get; set; }

        public string psc_numero { get; set; }

        /// <summary>
        /// pes_fisicajuridica is a nullable int, and nothing here links its value to which of the
        /// pef_ or pej_ fields are filled.
        /// </summary>
        public Nullable<int> pes_fisicajuridica { get; set; }

        public System.DateTime pes_datainclusao { get; set; }

        public bool pes_ativa { get; set; }

        public Nullable<System.DateTime> pes_dataalteracao { get; set; }

        public Nullable<long> pef_id { get; set; }

        public Nullable<int> ecv_id { get; set; }

        public Nullable<System.DateTime> pef_datanascimento { get; set; }

        public Nullable<int> pef_codigocidadenascimento { get; set; }

        public Nullable<System.DateTime> pef_dataalteracao { get; set; }

        public string pef_sexo { get; set; }

        public string pef_cpf { get; set; }

        public string pef_rg { get; set; }

        public string pef_rgorgaoexpedidor { get; set; }

        public Nullable<System.DateTime> pef_rgdataexpedicao { get; set; }

        public string pef_rguf { get; set; }

        public string pef_apelido { get; set; }

        public string pef_nomepai { get; set; }

        public string pef_nomemae { get; set; }

        /// <summary>
        /// pef_renda is a nullable decimal, while pef_produtorrural is a plain bool defaulting to
        /// false.
        /// </summary>
        public Nullable<decimal> pef_renda { get; set; }

        public bool pef_produtorrural { get; set; }


        public Nullable<long> pej_id { get; set; }

        public Nullable<DateTime> pej_datafundacao { get; set; }

        public string pej_cnpj { get; set; }

        public string pej_inscricaoestadual { get; set; }

        /// <summary>
        /// The only attributed field here; it carries a display label for the
        /// MelbeTro.Domain.Dataannotations attribute.
        /// </summary>
        [Dto("Nome Fantasia", "")]
        public string pej_nomefantasia { get; set; }

        public string pej_inscricaomunicipal { get; set; }

        public string pej_inscuf { get; set; }

        public string pej_pessoacontato { get; set; }

        public string pej_emailpessoacontato { get; set; }

        public bool pej_baixadoreceita { get; set; }

        public Nullable<System.DateTime> pej_databaixasefaz { get; set; }

        public string pej_uf { get; set; }

        public Nullable<int> est_id { get; set; }

        public string pes_idestrangeiro { get; set; }

        /// <summary>
        /// The flat pem_, pee_, log_, bai_, cep_, cid_ and est_ columns hold single values next to
        /// the lists below.
        /// </summary>
        public string pem_email { get; set; }

        public string pee_numero { get; set; }

        public string log_logradouro { get; set; }

        public string bai_nome { get; set; }

        public string cep_cep { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }

        /// <summary>
        /// All four lists start null until assigned.
        /// </summary>
        public List<PessoaTelefone> Telefones { get; set; }

        public List<PessoaEmail> Emails { get; set; }

        public List<PessoaEndereco> Enderecos { get; set; }

        public List<PessoaOutroContato> OutrosContatos { get; set; }

    }
}
