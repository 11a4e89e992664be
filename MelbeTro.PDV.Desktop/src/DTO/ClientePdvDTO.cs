/*
 * Plain data holder for a customer record that combines many scalar fields with three child lists
 * of ClienteTelefoneDTO, ClienteEnderecoDTO and ClientePessoaAutorizadaDTO. There is no
 * constructor, so all three lists are null until someone assigns them, and callers must check
 * before iterating. Most scalar fields are nullable, so an absent value stays null. Id,
 * pes_fisicajuridica and emp_id are non-nullable and read 0 when unset.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO {

    public class ClientePdvDTO {
        /// <summary>
        /// Id is an int and is separate from the nullable long cli_id. Nothing in this class keeps
        /// the two in step.
        /// </summary>
        public int Id { get; set; }
        public long? cli_id { get; set; }
        public long? cli_codigo { get; set; }
        public string pes_nome { get; set; }
        public int pes_fisicajuridica { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        /// <summary>
        /// psc_numero and psc_principal also appear on ClienteTelefoneDTO. Here they are single
        /// values that sit beside the telefone list, and nothing syncs them with its entries.
        /// </summary>
        public string psc_numero { get; set; }
        public bool? psc_principal { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public string pej_nomefantasia { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string pej_inscricaomunicipal { get; set; }
        public string pef_sexo { get; set; }
        public string pej_pessoacontato { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string pef_apelido { get; set; }
        public string pef_rg { get; set; }
        public bool? cli_naoprotestar { get; set; }
        public int? ecv_id { get; set; }
        public bool? cli_vendasomenteavista { get; set; }
        public bool? pef_produtorrural { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public DateTime? cli_dataalteracao { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_nomemae { get; set; }
        public string cli_observacao { get; set; }
        public decimal? pef_renda { get; set; }
        public decimal? cli_valorlimitecredito { get; set; }
        public DateTime? cli_validadelimitecred { get; set; }
        public int? cli_regimetributariofiscal { get; set; }
        public string pef_rguf { get; set; }
        public long? pes_id { get; set; }
        public bool? cli_naogerardadosfiscais { get; set; }
        /// <summary>
        /// Not initialized, so it is null rather than empty until set.
        /// </summary>
        public List<ClienteTelefoneDTO> telefone { get; set; }
        public List<ClienteEnderecoDTO> endereco { get; set; }
        public List<ClientePessoaAutorizadaDTO> pessoaAutorizada { get; set; }
        /// <summary>
        /// A single string whose format is not defined in this class.
        /// </summary>
        public string camposAdicionais { get; set; }
        /// <summary>
        /// A non-nullable long, unlike the nullable pes_id and cli_id, so it reads 0 when not set.
        /// </summary>
        public long emp_id { get; set; }
    }
}
