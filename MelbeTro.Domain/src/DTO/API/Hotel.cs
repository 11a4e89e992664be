/*
 * Flattens hot_ columns together with pes_, pej_, pem_, pee_, log_, bai_, cep_, cid_ and est_
 * columns into one object, and also carries lists of PessoaTelefone, PessoaEmail, PessoaEndereco
 * and PessoaOutroContato entries. The flat columns hold single values while the lists can hold
 * many, and nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Hotel
    {
        public long hot_id { get; set; }

        public Nullable<long> pes_id { get; set; }

        /// <summary>
        /// The three prices, the rating and the category are nullable, so a missing value stays
        /// null rather than 0, and lifted arithmetic on them gives null when any operand is null.
        /// </summary>
        public Nullable<decimal> hot_preco_standard { get; set; }

        public Nullable<decimal> hot_preco_duplo { get; set; }

        public Nullable<decimal> hot_preco_triplo { get; set; }

        public Nullable<int> hot_nota_avaliacao { get; set; }

        public Nullable<int> hot_tipo_categoria { get; set; }

        public bool hot_ativo { get; set; }

        public string pes_nome { get; set; }

        public string psc_numero { get; set; }

        /// <summary>
        /// pes_datainclusao is a non-nullable DateTime, so when unset it holds DateTime.MinValue
        /// rather than null; pes_dataalteracao and the pej_ dates are nullable.
        /// </summary>
        public System.DateTime pes_datainclusao { get; set; }

        public bool pes_ativa { get; set; }

        public Nullable<System.DateTime> pes_dataalteracao { get; set; }

        public Nullable<long> pej_id { get; set; }

        public string pej_cnpj { get; set; }

        public Nullable<System.DateTime> pej_datafundacao { get; set; }

        public string pej_inscricaoestadual { get; set; }

        public bool pej_baixadoreceita { get; set; }

        public Nullable<System.DateTime> pej_databaixasefaz { get; set; }

        public string pej_uf { get; set; }

        public Nullable<int> est_id { get; set; }

        public string pem_email { get; set; }

        public string pee_numero { get; set; }

        public string log_logradouro { get; set; }

        public string bai_nome { get; set; }

        public string cep_cep { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }

        public string pes_idestrangeiro { get; set; }

        /// <summary>
        /// None of the four lists is initialised here; they stay null until assigned, so readers
        /// must handle null as well as empty.
        /// </summary>
        public List<PessoaTelefone> Telefones { get; set; }

        public List<PessoaEmail> Emails { get; set; }

        public List<PessoaEndereco> Enderecos { get; set; }

        public List<PessoaOutroContato> OutrosContatos { get; set; }


    }
}
