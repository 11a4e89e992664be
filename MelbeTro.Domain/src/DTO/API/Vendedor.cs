/*
 * Gathers a seller's record in one settable object: seller settings, person fields with pef_ and
 * pes_ prefixes, a linked user, and lists of addresses, contacts, nationalities, occupations,
 * custom fields and sales regions. Every list starts null, so readers must check each one before
 * iterating.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Vendedor
    {
        public long? ven_id { get; set; }
        public int? loc_id { get; set; }
        /// <summary>
        /// Nullable decimals let a missing limit or commission percentage be told apart from zero.
        /// </summary>
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_consideradesconto { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public decimal? ven_perccomissaoavista { get; set; }
        public bool ven_externo { get; set; }
        public bool ven_ativo { get; set; }
        public string pef_sexo { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public string pef_rguf { get; set; }
        public string pef_nomemae { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_apelido { get; set; }
        public string pef_cpf { get; set; }
        public string pes_nome { get; set; }
        public string pes_idestrangeiro { get; set; }
        public long? pes_id { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public int? ecv_id { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public decimal? pef_renda { get; set; }
        /// <summary>
        /// Additional fields travel as a single string, separate from the
        /// vendedorCampoPersonalizado list.
        /// </summary>
        public string camposAdicionais { get; set; }
        /// <summary>
        /// The nested VendedorUsuario carries an e-mail, an operation code and the selected user
        /// id.
        /// </summary>
        public VendedorUsuario usuario { get; set; }
        public List<PessoaEndereco> enderecos { get; set; }
        public List<PessoaEmail> emails { get; set; }
        public List<PessoaOutroContato> outrosContatos { get; set; }
        public List<PessoaTelefone> telefones { get; set; }
        public List<PessoaNacionalidade> nacionalidades { get; set; }
        public List<PessoaOcupacao> ocupacoes { get; set; }
        public List<VendedorCampoPersonalizado> vendedorCampoPersonalizado { get; set; }
        public List<VendedorRegiaoVenda> regioesVenda { get; set; }
    }
}
