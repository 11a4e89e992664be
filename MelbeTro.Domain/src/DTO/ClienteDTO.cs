/*
 * Carries a client record as one flat object: cli_ fields for the client itself, pes_ fields, and
 * both a pef_ block and a pej_ block side by side, followed by lists of related child DTOs. The
 * constructor gives every list an empty instance, so code that receives a fresh ClienteDTO can
 * enumerate or add to the lists without null checks. Nothing in the class relates one field to
 * another; values are set and read only through public auto-properties.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class ClienteDTO
    {
        /// <summary>
        /// Non-nullable ids default to 0 when unset, so a 0 here cannot be told apart from an id
        /// that was never assigned.
        /// </summary>
        public long cli_id { get; set; }

        public long pes_id { get; set; }

        /// <summary>
        /// cbo_id is int? here while PessoaOcupacaoDTO.cbo_id is a plain int, so copying between
        /// them needs a case for null.
        /// </summary>
        public int? cbo_id { get; set; }

        [Dto("Código")]
        public long cli_codigo { get; set; }

        public bool cli_naoprotestar { get; set; }

        public decimal? cli_valorlimitecredito { get; set; }

        /// <summary>
        /// Both ends of the cli_ limit period are nullable and independent; either may be null
        /// while the other holds a value.
        /// </summary>
        public DateTime? cli_datainiciallimitecred { get; set; }

        public DateTime? cli_datafinallimitecred { get; set; }

        public string cli_observacao { get; set; }

        public int? cli_regimetributariofiscal { get; set; }

        public bool cli_ativo { get; set; }

        /// <summary>
        /// Non-nullable DateTime fields read as DateTime.MinValue when a caller leaves them unset,
        /// unlike the nullable ones, which stay null.
        /// </summary>
        public DateTime cli_datainclusao { get; set; }

        public DateTime cli_dataalteracao { get; set; }

        public bool cli_vendasomenteavista { get; set; }

        public int emp_id { get; set; }

        /// <summary>
        /// Unlike the other Dto attribute uses in these DTOs, this one passes a second argument,
        /// the property's own name.
        /// </summary>
        [Dto("Nome do cliente", "pes_nome")]
        public string pes_nome { get; set; }

        public int pes_fisicajuridica { get; set; }

        public DateTime pes_datainclusao { get; set; }

        public bool pes_ativa { get; set; }

        public bool pes_orgaopublico { get; set; }

        public DateTime? pes_dataalteracao { get; set; }

        public long pef_id { get; set; }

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

        public long pej_id { get; set; }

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

        public int est_id { get; set; }

        public string pes_idestrangeiro { get; set; }

        /// <summary>
        /// Nullable here, but ListaClienteDTO holds cli_calcularetencao as a plain bool, so mapping
        /// across needs a choice for null.
        /// </summary>
        public bool? cli_calcularetencao { get; set; }

        public List<PessoaTelefoneDTO> Telefones { get; set; }
        public List<PessoaOrgaoPublicoDTO> OrgaoPublico { get; set; }
        public List<PessoaEmailDTO> Emails { get; set; }
        public List<PessoaEnderecoDTO> Enderecos { get; set; }
        public List<PessoaOcupacaoDTO> Ocupacoes { get; set; }
        public List<PessoaNacionalidadeDTO> Nacionalidades { get; set; }
        public List<PessoaOutroContatoDTO> outrosContatos { get; set; }
        public List<PessoaFisicaInscEstadualDTO> inscricaoEstadual { get; set; }
        public List<PessoaAutorizadaDTO> pessoaAutorizada { get; set; }
        /// <summary>
        /// The element type is resolved through the API namespace imported at the top, not the
        /// Pessoa*DTO family used by the other lists.
        /// </summary>
        public List<API.RetencaoClienteFornecedor> retencaoClienteFornecedor { get; set; }
        public bool cli_clientecontribuinteicms { get; set; }
        /// <summary>
        /// Creates all ten lists empty; a setter can still replace any of them with null later.
        /// </summary>
        public ClienteDTO()
        {
            this.Telefones = new List<PessoaTelefoneDTO>();
            this.OrgaoPublico = new List<PessoaOrgaoPublicoDTO>();
            this.Emails = new List<PessoaEmailDTO>();
            this.Enderecos = new List<PessoaEnderecoDTO>();
            this.Ocupacoes = new List<PessoaOcupacaoDTO>();
            this.Nacionalidades = new List<PessoaNacionalidadeDTO>();
            this.outrosContatos = new List<PessoaOutroContatoDTO>();
            this.inscricaoEstadual = new List<PessoaFisicaInscEstadualDTO>();
            this.pessoaAutorizada = new List<PessoaAutorizadaDTO>();
            this.retencaoClienteFornecedor = new List<API.RetencaoClienteFornecedor>();
        }
    }
}
