/*
 * Models a carrier tied to a Pessoa by id. It holds a contact, who pays the freight and the
 * transport type as integers, a note, a freight percentage, a fixed freight value, an active flag,
 * and integration identifiers. The constructor casts the two enums to int before passing them to
 * the setters, so the setters accept raw integers. Only the person id and the transport type are
 * guarded. It links to invoice transports, vehicles, trailers and purchase orders through
 * navigation collections that DataContract serialization does not include.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Transportador
    {
        [DataMember]
        public long trn_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public string trn_contato { get; private set; }
        [DataMember]
        public int trn_freteporconta { get; private set; }
        [DataMember]
        public int trn_tipotransporte { get; private set; }
        [DataMember]
        public string trn_observacao { get; private set; }
        [DataMember]
        public decimal trn_percentualfrete { get; private set; }
        [DataMember]
        public decimal trn_valorfretefixo { get; private set; }
        [DataMember]
        public bool trn_ativo { get; private set; }
        /// <summary>
        /// codigo_integracao has a public setter and is not part of the constructor, so it is
        /// assigned from outside.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }
        /// <summary>
        /// trn_codigo has no DataMember attribute, so DataContract serialization leaves it out, and
        /// nothing in this class assigns it.
        /// </summary>
        public long? trn_codigo { get; private set; }

        public virtual Pessoa Pessoa { get; set; }
        public virtual ICollection<NfTransporte> NfTransporte { get; set; }
        public virtual ICollection<TransportadorVeiculo> TransportadorVeiculos { get; set; }
        public virtual ICollection<ReboqueVeiculo> ReboquesVeiculos { get; set; }
        public virtual ICollection<OrdemCompra> OrdensCompra { get; set; }

        protected Transportador() { }

        public Transportador(long codigoPessoaTranspotador, string contato, FretePorConta fretePorConta, TipoTransporteInternacional tipoTransporte, string observacao, decimal percentualFrete, decimal valorFreteFixo, bool ativo)
        {
            SetPes_ID(codigoPessoaTranspotador);
            SetTrn_Contato(contato);
            // FretePorConta is cast here, and SetTrn_FretePorConta stores any integer without a
            // check.
            SetTrn_FretePorConta((int)fretePorConta);
            // The enum value is cast to int and then checked by Guard.ParaValorPositivo in the
            // setter, so the TipoTransporteInternacional member passed has to satisfy that guard.
            SetTrn_TipoTransporte((int)tipoTransporte);
            SetTrn_Observacao(observacao);
            SetTrn_PercentualFrete(percentualFrete);
            SetTrn_ValorFreteFixo(valorFreteFixo);
            SetTrn_Ativo(ativo);
        }

        public void SetPes_ID(long codigoPessoaTranspotador)
        {
            Guard.ParaIdValido(codigoPessoaTranspotador, "ID da pessoa do transportador está inválida!");
            pes_id = codigoPessoaTranspotador;
        }
        public void SetTrn_Contato(string contato)
        {
            trn_contato = contato;
        }
        public void SetTrn_FretePorConta(int fretePorConta)
        {
            trn_freteporconta = fretePorConta;
        }
        public void SetTrn_TipoTransporte(int tipoTransporte)
        {
            Guard.ParaValorPositivo(tipoTransporte, "O tipo de transporte está inválido!");
            trn_tipotransporte = tipoTransporte;
        }
        public void SetTrn_Observacao(string observacao)
        {
            trn_observacao = observacao;
        }
        /// <summary>
        /// The percentage and the fixed value are stored independently, with no check on either and
        /// no rule between them.
        /// </summary>
        public void SetTrn_PercentualFrete(decimal percentualFrete)
        {
            trn_percentualfrete = percentualFrete;
        }
        public void SetTrn_ValorFreteFixo(decimal valorFreteFixo)
        {
            trn_valorfretefixo = valorFreteFixo;
        }
        public void SetTrn_Ativo(bool ativo)
        {
            trn_ativo = ativo;
        }
        

    }
}
