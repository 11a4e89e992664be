/*
 * Carries a client record that mixes client flags and credit-limit data with person data in pef_
 * fields such as CPF and RG and pej_ fields such as CNPJ, plus lists of public bodies,
 * nationalities, occupations, phones, emails, addresses, other contacts, authorised people, custom
 * fields and retentions. Every member is a plain property: nothing chooses between the pef_ and
 * pej_ groups or checks that the group matching pes_fisicajuridica is filled, so callers must do
 * that. Every list is null until assigned.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Cliente
    {

        public bool cli_ativo { get; set; }

        public bool cli_calcularetencao { get; set; }

        public long? cli_id { get; set; }

        /// <summary>
        /// Both are int? here, while cli_id and pef_id are long?, so ids moving between them need
        /// an explicit conversion.
        /// </summary>
        public int? pes_id { get; set; }
        public int? pes_fisicajuridica { get; set; }

        public string pef_cpf { get; set; }

        public string pes_nome { get; set; }

        public string pes_idestrangeiro { get; set; }

        public bool pes_orgaopublico { get; set; }

        public string pej_cnpj { get; set; }

        public string pef_rguf { get; set; }

        public string pef_apelido { get; set; }

        public DateTime? pef_datanascimento { get; set; }

        public int? pef_codigocidadenascimento { get; set; }

        public DateTime? pef_rgdataexpedicao { get; set; }

        public DateTime? pef_dataalteracao { get; set; }

        public string pef_nomepai { get; set; }

        public string pef_nomemae { get; set; }

        public decimal? pef_renda { get; set; }

        public string pef_rgorgaoexpedidor { get; set; }

        public bool pef_produtorrural { get; set; }

        public string pef_rg { get; set; }

        public string pef_sexo { get; set; }

        public DateTime? pej_datafundacao { get; set; }

        public string pej_inscricaoestadual { get; set; }

        public string pej_inscuf { get; set; }

        public bool pej_baixadoreceita { get; set; }

        public string pej_emailpessoacontato { get; set; }

        public string pej_nomefantasia { get; set; }

        public string pej_inscricaomunicipal { get; set; }

        public string pej_pessoacontato { get; set; }

        public DateTime? pej_databaixasefaz { get; set; }

        public bool cli_naoprotestar { get; set; }

        public bool cli_vendasomenteavista { get; set; }

        public long? pef_id { get; set; }

        public long? cli_codigo { get; set; }

        /// <summary>
        /// The limit and its two window dates below are separate nullable values; nothing here
        /// checks that the start date comes before the end date.
        /// </summary>
        public decimal? cli_valorlimitecredito { get; set; }

        public int? cbo_id { get; set; }

        public DateTime? cli_datainiciallimitecred { get; set; }

        public DateTime? cli_datafinallimitecred { get; set; }

        public string cli_observacao { get; set; }

        /// <summary>
        /// Nullable, unlike the other cli_ flags, so it can be left unset instead of false.
        /// </summary>
        public bool? cli_naogerardadosfiscais { get; set; }

        public RegimeTributario regimeTributario { get; set; }

        /// <summary>
        /// The civil-status id travels inside an EstadoCivil object declared below, as a nested
        /// object with an ecv_id field rather than a bare number.
        /// </summary>
        public EstadoCivil ecv_id { get; set; }

        public List<PessoaOrgaoPublico> listaOrgaoPublico { get; set; }

        public List<PessoaNacionalidade> listaNacionalidade { get; set; }

        public List<PessoaOcupacao> listaOcupacao { get; set; }

        public List<PessoaTelefone> listaTelefones { get; set; }

        public List<PessoaEmail> listaEmails { get; set; }

        public List<PessoaEndereco> listaEnderecos { get; set; }

        public List<PessoaOutroContato> listaOutrosContatos { get; set; }

        public List<PessoaAutorizada> listaPessoasAutorizadas { get; set; }

        public List<ClienteCampoPersonalizado> clienteCampoPersonalizado { get; set; }

        public List<RetencaoClienteFornecedor> retencaoClienteFornecedor { get; set; }

        /// <summary>
        /// Free-form string kept apart from the typed clienteCampoPersonalizado list; nothing here
        /// keeps the two in step.
        /// </summary>
        public string camposAdicionais { get; set; }

        public bool cli_clientecontribuinteicms { get; set; }
    }

    /// <summary>
    /// A null EstadoCivil and one whose ecv_id is null both leave the id unset.
    /// </summary>
    public class EstadoCivil
    {
        public int? ecv_id { get; set; }
    }
}
