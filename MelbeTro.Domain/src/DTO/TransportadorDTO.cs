/*
 * Holds one record as a flat set of trn_, pes_, pef_ and pej_ fields plus six child lists. Five of
 * the lists hold DTO types, and Veiculos holds the Entities.TransportadorVeiculo entity type. The
 * constructor gives every list an empty instance. Three properties carry Dto attribute labels,
 * which are read elsewhere. Unlike FuncionarioDTO and VendedorDTO, both trn_id and pes_id are
 * nullable here, so an instance can exist without either id.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class TransportadorDTO
    {
        public int emp_id { get; set; }
        public long? trn_id { get; set; }
        public long? pes_id { get; set; }
        public string trn_contato { get; set; }
        public int? trn_freteporconta { get; set; }
        public int? trn_tipotransporte { get; set; }
        public string trn_observacao { get; set; }
        /// <summary>
        /// Two nullable decimals held side by side; nothing in this type stops both, or neither,
        /// from being set.
        /// </summary>
        public decimal? trn_percentualfrete { get; set; }
        public decimal? trn_valorfretefixo { get; set; }
        [Dto("Ativo")]
        public bool trn_ativo { get; set; }
        /// <summary>
        /// The Dto label "Transportador" is attached to pes_nome here, whereas FuncionarioDTO and
        /// VendedorDTO label the same property "Nome".
        /// </summary>
        [Dto("Transportador")]
        public string pes_nome { get; set; }
        public string psc_numero { get; set; }
        /// <summary>
        /// A nullable int code, unlike the non-nullable one in ListaFornecedorDTO.
        /// </summary>
        public int? pes_fisicajuridica { get; set; }
        public DateTime pes_datainclusao { get; set; }
        public bool pes_ativa { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public long? pef_id { get; set; }
        public int? ecv_id { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        public string pef_sexo { get; set; }
        public string pef_cpf { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public string pef_rguf { get; set; }
        public string pef_apelido { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_nomemae { get; set; }
        public decimal? pef_renda { get; set; }
        public bool pef_produtorrural { get; set; }
        public long? pej_id { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        [Dto("Nome Fantasia")]
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaomunicipal { get; set; }
        public string pej_pessoacontato { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public bool pej_baixadoreceita { get; set; }
        public DateTime? pej_databaixasefaz { get; set; }
        public string pej_uf { get; set; }
        /// <summary>
        /// Non-nullable int here, so it reads 0 when no est_ value is filled, whereas the other
        /// DTOs declare est_id as int?.
        /// </summary>
        public int est_id { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string pem_email { get; set; }
        public string pee_numero { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string cep_cep { get; set; }
        public string cid_descricao { get; set; }
        public string est_sigla { get; set; }
        /// <summary>
        /// Entity objects rather than VeiculoTransportadorDTO, so this list ties the DTO to the
        /// entity's shape.
        /// </summary>
        public List<Entities.TransportadorVeiculo> Veiculos { get; set; }
        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaNacionalidadeDTO> Nacionalidades { get; set; }
        public List<PessoaOutroContatoDTO> outrosContatos { get; set; }
        public TransportadorDTO()
        {
            Veiculos = new List<Entities.TransportadorVeiculo>();
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            Nacionalidades = new List<PessoaNacionalidadeDTO>();
            outrosContatos = new List<PessoaOutroContatoDTO>();
        }
    }
}
