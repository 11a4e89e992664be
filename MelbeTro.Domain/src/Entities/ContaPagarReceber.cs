/*
 * Represents a payable or receivable entry for a location and a person. It has optional links to a
 * managerial account, a checking account, an invoice, a payment-form record, a cheque, a purchase
 * order and an authorised person, plus instalment and scheduling data. The public constructor
 * routes the arguments through setters and then forces cpr_estornado to false. Only the location,
 * person, entry type and instalment count are always checked; the cheque and purchase-order ids
 * are checked only when supplied. Of the navigation members only Parcelas carries [DataMember], so
 * it is the one related collection included in data contract serialization.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ContaPagarReceber : EntidadeSincro
    {
        [DataMember]
        public long cpr_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long? ctg_id { get; private set; }
        [DataMember]
        public long? ctc_id { get; private set; }
        [DataMember]
        public long? ntf_id { get; private set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public string cpr_numerodocumento { get; private set; }
        [DataMember]
        public int cpr_numeroparcelas { get; private set; }
        /// <summary>
        /// Entry kind limited to 0 or 1 by SetCpr_PagarReceber. Which value means payable and which
        /// means receivable is not defined here.
        /// </summary>
        [DataMember]
        public int cpr_pagarreceber { get; private set; }
        [DataMember]
        public string cpr_observacao { get; private set; }
        [DataMember]
        public int? cpr_periodicidade { get; private set; }
        [DataMember]
        public int? cpr_intervalodias { get; private set; }
        [DataMember]
        public DateTime? cpr_dataprimeiropagamento { get; private set; }
        [DataMember]
        public string cpr_descricao { get; private set; }
        [DataMember]
        public DateTime cpr_datainclusao { get; private set; }
        /// <summary>
        /// Public setter, so the reversed flag can be changed after construction without any check.
        /// </summary>
        [DataMember]
        public bool cpr_estornado { get; set; }
        [DataMember]
        public long? nfp_id { get; private set; }
        [DataMember]
        public long? chq_id { get; private set; }
        [DataMember]
        public long? orc_id { get; private set; }
        [DataMember]
        public long? pea_id { get; private set; }
        [DataMember]
        public bool? cpr_reparcelamento { get; private set; }
        /// <summary>
        /// Nothing in this class assigns it. Without [DataMember] it is left out of data contract
        /// serialization.
        /// </summary>
        public long? lpr_id { get; private set; }

        public virtual Local Local { get; set; }
        public virtual NotaFiscalFormaPgto NotaFiscalFormaPgto { get; set; }
        public virtual ContaGerencial ContaGerencial { get; set; }
        public virtual ContaCorrente ContaCorrente { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual Cheque Cheque { get; set; }
        public virtual OrdemCompra OrdemCompra { get; set; }
        public virtual PessoaAutorizada PessoaAutorizada { get; set; }
        public virtual ContaPagarReceberLote ContaPagarReceberLote { get; set; }
        [DataMember]
        public virtual ICollection<Parcela> Parcelas { get; set; }
        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClientesFornecedores { get; set; }


        protected ContaPagarReceber() { }

        /// <summary>
        /// The four trailing optional ids default to null, which leaves their fields null. A
        /// non-null cheque or purchase-order id must pass the id guard before it is stored.
        /// </summary>
        public ContaPagarReceber(
            long codigoLocal,
            long? codigoContaGerencial,
            long? codigoContaCorrente,
            long? idNotaFiscal,
            long codigoPessoa,
            string numeroDocumento,
            int numeroParcelas,
            int pagarReceber,
            string observacao,
            int? periodicidade,
            int? intervaloDias,
            DateTime? dataPrimeiroPagamento,
            string descricaoContaPagarReceber,
            DateTime dataInclusao,
            long? contaEstornadaRelacionada,
            long? idNotaFormaPagamento = null,
            long? idCheque = null,
            long? idOrdemCompra = null,
            long? idPessoaAutorizada = null)
        {
            this.SetLoc_Id(codigoLocal);
            this.SetCtg_Id(codigoContaGerencial);
            this.SetCtc_Id(codigoContaCorrente);
            this.SetNtf_Id(idNotaFiscal);
            this.SetPes_Id(codigoPessoa);
            this.SetCpr_NumeroDocumento(numeroDocumento);
            this.SetCpr_PagarReceber(pagarReceber);
            // The instalment count is checked with the same id guard as the foreign keys, so it is
            // held to the same rule as an identifier.
            this.SetCpr_TotalParcelas(numeroParcelas);
            this.SetCpr_Observacao(observacao);
            this.SetCpr_Periodicidade(periodicidade);
            this.SetCpr_IntervaloDias(intervaloDias);
            this.SetCpr_DataPrimeiroPagamento(dataPrimeiroPagamento);
            this.SetCpr_DescricaoContaPagarReceber(descricaoContaPagarReceber);
            this.SetCpr_DataInclusao(dataInclusao);
            // Assigned directly rather than through a setter, so every new entry starts not
            // reversed.
            this.cpr_estornado = false;
            this.SetNfp_id(idNotaFormaPagamento);
            this.SetChq_Id(idCheque);
            this.SetOrc_Id(idOrdemCompra);
            this.SetPea_id(idPessoaAutorizada);
        }
        /// <summary>
        /// Private and used only by the constructor. When the id is null the field is left
        /// untouched, so the guard runs only for a supplied value. Example: null leaves orc_id
        /// null, while 7 is checked and then stored.
        /// </summary>
        private void SetOrc_Id(long? idOrdemCompra)
        {
            if (idOrdemCompra.HasValue)
            {
                MelbeTro.Helpers.Guard.ParaIdValido(idOrdemCompra.Value, "A Ordem de Compra informado é inválido!");
                this.orc_id = idOrdemCompra;
            }
        }
        /// <summary>
        /// Same pattern as SetOrc_Id: a null cheque id skips both the check and the assignment.
        /// </summary>
        private void SetChq_Id(long? idCheque)
        {
            if (idCheque.HasValue)
            {
                MelbeTro.Helpers.Guard.ParaIdValido(idCheque.Value, "O Cheque informado é inválido!");
                this.chq_id = idCheque;
            }
        }
        public void SetLoc_Id(long codigoLocal)
        {
            Guard.ParaIdValido(codigoLocal, "O código do local não foi informado!");
            this.loc_id = codigoLocal;
        }

        /// <summary>
        /// Nullable and unchecked, so null clears the link and any number, including 0, is stored.
        /// </summary>
        public void SetCtg_Id(long? codigoContaGerencial)
        {
            this.ctg_id = codigoContaGerencial;
        }

        public void SetCtc_Id(long? codigoContaCorrente)
        {
            this.ctc_id = codigoContaCorrente;
        }

        public void SetNtf_Id(long? idNotafiscal)
        {
            this.ntf_id = idNotafiscal;
        }

        public void SetPes_Id(long codigoPessoa)
        {
            Guard.ParaIdValido(codigoPessoa, "O código da pessoa não foi informado!");
            this.pes_id = codigoPessoa;
        }

        /// <summary>
        /// Bounds 0 and 1 are passed to ValidarValoresEntre, matching the message's "deve ser 0 ou
        /// 1". The guard runs before the field is written.
        /// </summary>
        public void SetCpr_PagarReceber(int pagarReceber)
        {
            Guard.ValidarValoresEntre(pagarReceber, 0, 1, "O tipo de lançamento deve ser 0 ou 1!");
            this.cpr_pagarreceber = pagarReceber;
        }

        /// <summary>
        /// Despite the name, this writes cpr_numeroparcelas after running the id guard on the
        /// count.
        /// </summary>
        public void SetCpr_TotalParcelas(int numeroParcelas)
        {
            Guard.ParaIdValido(numeroParcelas, "O número total de parcelas não foi informado!");
            this.cpr_numeroparcelas = numeroParcelas;
        }

        public void SetCpr_Observacao(string observacao)
        {
            this.cpr_observacao = observacao;
        }

        public void SetCpr_NumeroDocumento(string numeroDocumento)
        {
            this.cpr_numerodocumento = numeroDocumento;
        }

        public void SetCpr_Periodicidade(int? periodicidade)
        {
            this.cpr_periodicidade = periodicidade;
        }

        public void SetCpr_DataPrimeiroPagamento(DateTime? dataPrimeiroPagamento)
        {
            this.cpr_dataprimeiropagamento = dataPrimeiroPagamento;
        }

        public void SetCpr_IntervaloDias(int? intervaloDias)
        {
            this.cpr_intervalodias = intervaloDias;
        }

        public void SetCpr_DescricaoContaPagarReceber(string descricaoContaPagarReceber)
        {
            this.cpr_descricao = descricaoContaPagarReceber;
        }

        public void SetCpr_DataInclusao(DateTime dataInclusao)
        {
            this.cpr_datainclusao = dataInclusao;
        }

        /// <summary>
        /// Stores the payment-form id without a check, unlike the cheque and purchase-order ids;
        /// null is accepted.
        /// </summary>
        public void SetNfp_id(long? idNotaFormaPagamento)
        {
            this.nfp_id = idNotaFormaPagamento;
        }

        public void SetPea_id(long? idPessoaAutorizada)
        {
            this.pea_id = idPessoaAutorizada;
        }

    }
}
