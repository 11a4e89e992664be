/*
 * Flattens one for_ record together with the pes_, pef_ and pej_ fields of its linked pes_id into
 * a single object, with seven lists for the related person rows. Four properties carry a Dto
 * attribute with a caption and an empty second argument; the rest carry none. The constructor sets
 * all seven lists to empty instances, so a freshly built object holds no null list until a caller
 * assigns one. No member computes, validates or cross-checks any value.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class FornecedorDTO
    {
        public Int64 for_id { get; set; }
        public Int64 pes_id { get; set; }
        public Int32? cbo_id { get; set; }

        /// <summary>
        /// The Dto attribute attaches a caption and an empty second argument to this property for
        /// whatever code reflects over it.
        /// </summary>
        [Dto("Código", "")]
        public Int64 for_codigo { get; set; }
        /// <summary>
        /// Nullable decimals and ints in this group keep "not set" apart from 0; a new object reads
        /// them as null.
        /// </summary>
        public decimal? for_valorminimocompra { get; set; }
        public Int32? for_regimetributariocontabil { get; set; }
        public string for_observacao { get; set; }
        public Int32? for_regimetributariofiscal { get; set; }
        public Decimal? for_valorfretegratis { get; set; }
        public Int32? for_prazomedioentrega { get; set; }
        public string for_codigobancoagencia { get; set; }
        public string for_numerocontacorrente { get; set; }

        [Dto("Ativo", "")]
        public bool for_ativo { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads DateTime.MinValue rather than null;
        /// pes_dataalteracao below, by contrast, may be null.
        /// </summary>
        public DateTime for_datainclusao { get; set; }
        public DateTime for_dataalteracao { get; set; }
        public Int32 emp_id { get; set; }


        [Dto("Nome", "")]
        public string pes_nome { get; set; }

        /// <summary>
        /// Plain int with no range check here; any value is accepted and 0 is the default when
        /// unset.
        /// </summary>
        public Int32 pes_fisicajuridica { get; set; }

        public DateTime pes_datainclusao { get; set; }

        public bool pes_ativa { get; set; }

        public DateTime? pes_dataalteracao { get; set; }

        /// <summary>
        /// The pef_ fields and the pej_ fields from pej_id on sit side by side; nothing in this
        /// class requires that only one group is filled.
        /// </summary>
        public Int64 pef_id { get; set; }

        public Int32? ecv_id { get; set; }

        public DateTime? pef_datanascimento { get; set; }

        public Int32? pef_codigocidadenascimento { get; set; }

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

        public bool pef_produtorrural { get; set; }

        public Int64 pej_id { get; set; }

        public DateTime? pej_datafundacao { get; set; }

        public string pej_cnpj { get; set; }

        public string pej_inscricaoestadual { get; set; }

        [Dto("Nome Fantasia", "")]
        public string pej_nomefantasia { get; set; }

        public string pej_inscricaomunicipal { get; set; }

        public string pej_pessoacontato { get; set; }

        public string pej_emailpessoacontato { get; set; }

        public bool pej_baixadoreceita { get; set; }

        public DateTime? pej_databaixasefaz { get; set; }

        public string pej_uf { get; set; }

        /// <summary>
        /// Non-nullable, so an unset est_id reads as 0 rather than null.
        /// </summary>
        public Int32 est_id { get; set; }

        public string pes_idestrangeiro { get; set; }

        //Grid Telefones
        public List<PessoaTelefoneDTO> Telefones { set; get; }

        //Grid Emails
        public List<PessoaEmailDTO> Emails { set; get; }

        //Grid Endereco
        public List<PessoaEnderecoDTO> Enderecos { set; get; }


        //Grid Ocupacoes
        public List<PessoaOcupacaoDTO> Ocupacoes { set; get; }

        //Grid Nacionalidades
        public List<PessoaNacionalidadeDTO> Nacionalidades { set; get; }

        //Grid Outros Contatos
        public List<PessoaOutroContatoDTO> outrosContatos { set; get; }

        //Grid Inscricoes
        public List<PessoaFisicaInscEstadualDTO> inscricaoEstadual { set; get; }

        /// <summary>
        /// Creating each list here lets code append rows without a null check; a later assignment
        /// can still replace any of them with null.
        /// </summary>
        public FornecedorDTO()
        {
            Telefones = new List<PessoaTelefoneDTO>();
            Emails = new List<PessoaEmailDTO>();
            Enderecos = new List<PessoaEnderecoDTO>();
            Ocupacoes = new List<PessoaOcupacaoDTO>();
            Nacionalidades = new List<PessoaNacionalidadeDTO>();
            outrosContatos = new List<PessoaOutroContatoDTO>();
            inscricaoEstadual = new List<PessoaFisicaInscEstadualDTO>();
        }
    }
}
