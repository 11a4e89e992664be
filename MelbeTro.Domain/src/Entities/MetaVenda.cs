/*
 * Holds a sales target for one seller: an amount to reach between an initial and a final date,
 * plus an optional note. The seller id is checked with Guard.ParaIdValido and the amount with
 * Guard.ParaValorValido, while the dates and the note are stored as given. Construction uses the
 * same setters in order, so these checks also run when the object is created.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class MetaVenda : EntidadeSincro
    {
        [DataMember]
        public long mtv_id { get; set; }

        [DataMember]
        public long ven_id { get; private set; }

        [DataMember]
        public decimal mtv_valor { get; private set; }

        [DataMember]
        public string mtv_observacao { get; private set; }

        [DataMember]
        public DateTime mtv_datainicial { get; private set; }

        [DataMember]
        public DateTime mtv_datafinal { get; private set; }

        public virtual Vendedor Vendedor { get; set; }

        //construtor para o EF
        protected MetaVenda()
        {

        }

        public MetaVenda(long idVendedor, decimal valorVenda, string observacao, DateTime dataInicial, DateTime dataFinal)
        {
            SetVen_Id(idVendedor);
            SetMtv_Valor(valorVenda);
            SetMtv_Observacao(observacao);
            SetMtv_DataInicial(dataInicial);
            SetMtv_DataFinal(dataFinal);
        }

        public void SetVen_Id(long idVendedor)
        {
            Guard.ParaIdValido(idVendedor, "O código do vendedor não foi informado!");

            ven_id = idVendedor;
        }

        public void SetMtv_Valor(decimal valorVenda)
        {
            Guard.ParaValorValido(valorVenda, "O valor informado para a meta é inválido!");
            mtv_valor = (valorVenda);
        }

        public void SetMtv_Observacao(string observacao)
        {
            // The note has no check, so null or empty text is accepted.
            mtv_observacao = observacao;
        }

        public void SetMtv_DataInicial(DateTime dataInicial)
        {
            mtv_datainicial = dataInicial;
        }

        public void SetMtv_DataFinal(DateTime dataFinal)
        {
            // Neither date is checked against the other, so both are stored as given, in any
            // order.
            mtv_datafinal = dataFinal;
        }
    }
}
