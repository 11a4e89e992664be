/*
 * Models one installment of a payable or receivable account as a data-contract entity that extends
 * EntidadeSincro. The public constructor passes every argument through the Set methods, so the
 * Guard checks on the account id, installment number and value run for each new instance, and it
 * fixes the reversal flag to false. Every property except prc_id has a private setter, so later
 * changes go through the same Set methods. Status is kept as the integer of StatusParcela, not the
 * enum itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Parcela : EntidadeSincro
    {
        [DataMember]
        public long prc_id { get; set; }
        [DataMember]
        public long cpr_id { get; private set; }
        [DataMember]
        public long? bol_id { get; private set; }
        [DataMember]
        public int prc_numeroparcela { get; private set; }
        [DataMember]
        public decimal prc_valor { get; private set; }
        [DataMember]
        public DateTime prc_datavencimento { get; private set; }
        [DataMember]
        public DateTime? prc_dataprevisao { get; private set; }
        [DataMember]
        public DateTime? prc_dataprorrogacao { get; private set; }
        [DataMember]
        public string prc_codigobarras { get; private set; }
        [DataMember]
        public int prc_status { get; private set; }
        [DataMember]
        public bool prc_estornado { get; private set; }

        /// <summary>
        /// The navigation properties carry no DataMember attribute, so data-contract serialization
        /// writes only the marked scalar fields, not these related objects.
        /// </summary>
        public virtual Boleto Boleto { get; set; }
        public virtual ContaPagarReceber ContaPagarReceber { get; set; }
        public virtual ICollection<RecebimentoCartao> RecebimentosCartao { get; set; }
        public virtual ICollection<Reparcelamento> Reparcelamentos { get; set; }

        /// <summary>
        /// Leaves every field at its default and runs no Guard check, so it bypasses the rules the
        /// public constructor enforces.
        /// </summary>
        protected Parcela() { }

        public Parcela(long idContaPagarReceber, long? idBoleto, int numeroParcela, decimal valor, DateTime dataVencimento, DateTime? dataPrevisao, DateTime? dataProrrogacao, string codigoDeBarras,
                    StatusParcela statusParcela)
        {
            SetLoc_Id(idContaPagarReceber);
            SetBol_Id(idBoleto);
            SetPrc_NumeroParcela(numeroParcela);
            SetPrc_Valor(valor);
            SetPrc_DataVencimento(dataVencimento);
            SetPrc_DataPrevisao(dataPrevisao);
            SetPrc_DataProrrogacao(dataProrrogacao);
            SetPrc_CodigoBarras(codigoDeBarras);
            SetPrc_Status(statusParcela);
            // A new installment never starts as reversed; only a later SetPrc_Estornado call
            // changes that.
            SetPrc_Estornado(false);
        }

        /// <summary>
        /// Writes cpr_id, the account this installment belongs to, after it passes the id check.
        /// </summary>
        public void SetLoc_Id(long idContaPagarReceber)
        {
            Guard.ParaIdValido(idContaPagarReceber, "O ID da Conta a Pagar ou Receber é Obrigatório!");

            cpr_id = idContaPagarReceber;
        }

        /// <summary>
        /// The boleto link is optional and is stored without checks, so null is accepted as is.
        /// </summary>
        public void SetBol_Id(long? idBoleto)
        {
            bol_id = idBoleto;
        }

        public void SetPrc_NumeroParcela(int numeroParcela)
        {
            Guard.ParaIdValido(numeroParcela, "O número da parcela não foi informado!");

            prc_numeroparcela = numeroParcela;
        }

        public void SetPrc_Valor(decimal valor)
        {
            Guard.ParaValorValido(valor, "O valor da parcela não foi informado!");

            prc_valor = valor;
        }

        public void SetPrc_DataVencimento(DateTime dataVencimento)
        {
            prc_datavencimento = dataVencimento;
        }

        public void SetPrc_DataPrevisao(DateTime? dataPrevisao)
        {
            prc_dataprevisao = dataPrevisao;
        }

        public void SetPrc_DataProrrogacao(DateTime? dataProrrogacao)
        {
            prc_dataprorrogacao = dataProrrogacao;
        }

        public void SetPrc_CodigoBarras(string codigoDeBarras)
        {
            prc_codigobarras = codigoDeBarras;
        }

        public void SetPrc_Status(StatusParcela statusParcela)
        {
            // The enum is cast to its underlying integer, so prc_status holds the numeric member
            // value rather than its name.
            prc_status = (int)statusParcela;
        }

        public void SetPrc_Estornado(bool parcelaEstornada)
        {
            prc_estornado = parcelaEstornada;
        }
    }
}
