/*
 * A person record in pes_, pef_ and pej_ fields joined with trn_ fields and several child lists
 * that reuse the PessoaNacionalidade, PessoaTelefone, PessoaEmail, PessoaOutroContato and
 * PessoaEndereco types. Two trn_ members wrap an Int32 key in FretePorConta and
 * TipoTransporteInternacional. No member reads another, and each list starts null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Transportador
    {
        public Int32 pes_fisicajuridica { get; set; }
        /// <summary>
        /// pes_id is a nullable Int32 here, whereas PessoaTelefone and PessoaEndereco carry pes_id
        /// as Int64 and Int64? respectively.
        /// </summary>
        public Int32? pes_id { get; set; }
        public Int32 emp_id { get; set; }
        public String pes_nome { get; set; }
        public String pef_cpf { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public Int32? ecv_id { get; set; }
        public String pef_rguf { get; set; }
        public String pef_apelido { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public String pef_nomepai { get; set; }
        public Int32? pef_codigocidadenascimento { get; set; }
        public String pef_nomemae { get; set; }
        public String pes_idestrangeiro { get; set; }
        public String pef_sexo { get; set; }
        public Boolean pef_produtorrural { get; set; }
        public Decimal? pef_renda { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        public String pef_rg { get; set; }
        public String pef_rgorgaoexpedidor { get; set; }
        public String pej_cnpj { get; set; }
        public String pej_inscricaoestadual { get; set; }
        public String pej_emailpessoacontato { get; set; }
        public String pej_inscuf { get; set; }
        public String pej_pessoacontato { get; set; }
        public Boolean? pej_baixadoreceita { get; set; }
        public DateTime? pej_datafundacao { get; set; }
        public String pej_nomefantasia { get; set; }
        public DateTime? pej_databaixasefaz { get; set; }
        public String pej_inscricaomunicipal { get; set; }
        /// <summary>
        /// trn_valorfretefixo and trn_percentualfrete are strings, so no numeric type or range is
        /// enforced in this class.
        /// </summary>
        public String trn_valorfretefixo { get; set; }
        public String trn_percentualfrete { get; set; }
        public String trn_contato { get; set; }
        public String trn_observacao { get; set; }
        public Boolean trn_ativo { get; set; }
        /// <summary>
        /// pef_id is a plain Int32 that reads 0 when unset, unlike the nullable pes_id.
        /// </summary>
        public Int32 pef_id { get; set; }
        public String camposAdicionais { get; set; }
        /// <summary>
        /// FretePorConta and TipoTransporteInternacional each hold a non-nullable key, so a wrapper
        /// created but not filled reads 0.
        /// </summary>
        public FretePorConta trn_freteporconta { get; set; }
        public TipoTransporteInternacional trn_tipotransporte { get; set; }
        public List<PessoaNacionalidade> listaNacionalidade { get; set; }
        public List<PessoaTelefone> listaTelefones { get; set; }
        public List<PessoaEmail> listaEmails { get; set; }
        public List<PessoaOutroContato> listaOutrosContatos { get; set; }
        public List<PessoaEndereco> listaEnderecos { get; set; }
        public List<TransportadorVeiculo> listaVeiculo { get; set; }
        public List<TransportadorCampoPersonalizado> transportadorCampoPersonalizado { get; set; }
    }

    public class FretePorConta
    {
        public Int32 key { get; set; }
    }

    public class TipoTransporteInternacional
    {
        public Int32 key { get; set; }
    }

    public class TransportadorVeiculo
    {
        /// <summary>
        /// trv_id is nullable, so null is distinct from 0; the remaining trv_ members are strings
        /// plus trv_ativo.
        /// </summary>
        public Int32? trv_id { get; set; }
        public Boolean trv_ativo { get; set; }
        public String trv_marca { get; set; }
        public String trv_modelo { get; set; }
        public String trv_observacao { get; set; }
        public String trv_placa { get; set; }
        public String trv_rntc { get; set; }
        public String trv_uf { get; set; }
    }
}
