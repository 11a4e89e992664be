/*
 * Supplier payload that carries person data with individual (pef_) and company (pej_) fields side
 * by side, plus supplier terms, tax and fiscal regimes and related child lists. It has no
 * behavior; every member is a plain auto-property, and pes_fisicajuridica is a bare int with no
 * check tying it to either set of fields.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Supplier record covering both individuals and companies.
    /// </summary>
    public class Fornecedor
    {
        /// <summary>
        /// Non-nullable, so the code reads 0 when omitted.
        /// </summary>
        public long for_codigo { get; set; }

        /// <summary>
        /// pef_id is int? while pej_id further down is long?, so the two person-kind ids have
        /// different ranges.
        /// </summary>
        public int? pef_id { get; set; }

        /// <summary>
        /// Non-nullable, so a payload without a company id yields 0 rather than null.
        /// </summary>
        public int emp_id { get; set; }

        public string pes_nome { get; set; }

        public int? pes_id { get; set; }

        /// <summary>
        /// Unlike the int? on Cliente, this reads 0 when omitted, so a missing value can't be told
        /// from an explicit 0.
        /// </summary>
        public int pes_fisicajuridica { get; set; }

        public string pes_idestrangeiro { get; set; }

        public string pef_cpf { get; set; }

        /// <summary>
        /// A bare nullable id here, where Cliente wraps the marital status in an EstadoCivil
        /// object.
        /// </summary>
        public int? ecv_id { get; set; }

        public DateTime? pef_datanascimento { get; set; }

        /// <summary>
        /// Non-nullable, so an omitted inclusion date becomes DateTime.MinValue.
        /// </summary>
        public DateTime for_datainclusao { get; set; }

        public int? pef_codigocidadenascimento { get; set; }

        public string pef_sexo { get; set; }

        public string pef_rg { get; set; }

        public string pef_rgorgaoexpedidor { get; set; }

        public DateTime? pef_rgdataexpedicao { get; set; }

        public string pef_rguf { get; set; }

        public string pef_apelido { get; set; }

        public string pef_nomepai { get; set; }

        public string pef_nomemae { get; set; }

        public decimal? pef_renda { get; set; }

        public bool pef_produtorrural { get; set; }

        public DateTime? pef_dataalteracao { get; set; }

        public string pej_cnpj { get; set; }

        public string pej_inscricaoestadual { get; set; }

        public string pej_inscuf { get; set; }

        public string pej_emailpessoacontato { get; set; }

        public bool pej_baixadoreceita { get; set; }

        public DateTime? pej_datafundacao { get; set; }

        public string pej_nomefantasia { get; set; }

        public string pej_pessoacontato { get; set; }

        public DateTime? pej_databaixasefaz { get; set; }

        public string pej_inscricaomunicipal { get; set; }

        /// <summary>
        /// Minimum purchase value, free-freight threshold and average delivery time are all
        /// optional.
        /// </summary>
        public decimal? for_valorminimocompra { get; set; }

        public int? cbo_id { get; set; }

        public string for_observacao { get; set; }

        public decimal? for_valorfretegratis { get; set; }

        public int? for_prazomedioentrega { get; set; }

        /// <summary>
        /// Bank agency and account number are strings, so leading zeros are kept.
        /// </summary>
        public string for_codigobancoagencia { get; set; }

        public string for_numerocontacorrente { get; set; }

        public long? pej_id { get; set; }

        public bool for_ativo { get; set; }

        /// <summary>
        /// A flag sent in the payload, apart from the supplier data itself.
        /// </summary>
        public bool excluirRegistros { get; set; }

        public RegimeTributario regimeTributario { get; set; }

        public RegimeFiscal regimeFiscal { get; set; }

        /// <summary>
        /// Extra fields carried as one raw string.
        /// </summary>
        public string camposAdicionais { get; set; }

        /// <summary>
        /// With no constructor, every child list stays null unless the payload sets it.
        /// </summary>
        public List<PessoaOcupacao> listaOcupacao { get; set; }

        public List<PessoaNacionalidade> listaNacionalidade { get; set; }

        public List<PessoaTelefone> listaTelefones { get; set; }

        public List<PessoaEmail> listaEmails { get; set; }

        public List<PessoaOutroContato> listaOutrosContatos { get; set; }

        public List<PessoaEndereco> listaEnderecos { get; set; }

        public List<FornecedorCampoPersonalizado> fornecedorCampoPersonalizado { get; set; }
    }
}
