/*
 * Describes one entry of a payment condition's installment plan: its installment number, a day
 * count and the percentage for that installment. The constructor validates the condition id,
 * installment number and percentage through Guard, while the day count is stored exactly as given.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Parcelamento : EntidadeSincro
    {
        [DataMember]
        public long pcl_id { get; set; }
        [DataMember]
        public long cpg_id { get; private set; }
        [DataMember]
        public int pcl_numeroparcela { get; private set; }
        [DataMember]
        public int pcl_numerodias { get; private set; }
        [DataMember]
        public decimal pcl_percparcela { get; private set; }

        /// <summary>
        /// Unlike the navigation properties of the other entities here, the condition carries
        /// DataMember, so it is serialized along with the scalar fields.
        /// </summary>
        [DataMember]
        public virtual CondicaoPagamento Condicao { get; set; }

        protected Parcelamento() { }

        public Parcelamento(long idCondicaoPagamento, int numeroParcela, int numeroDias, decimal percentualParcela, int? nroDiasPostergar1Parcela = null)
        {
            SetCpg_Id(idCondicaoPagamento);
            SetPcl_NumeroParcela(numeroParcela);
            SetPcl_NumeroDias(numeroDias);
            SetPcl_PercParcela(percentualParcela);
        }

        public void SetCpg_Id(long idCondicaoPagamento)
        {
            Guard.ParaIdValido(idCondicaoPagamento, "O código da condição de pagamento é inválido!");

            cpg_id = idCondicaoPagamento;
        }

        public void SetPcl_NumeroParcela(int numeroParcela)
        {
            Guard.ParaIdValido(numeroParcela, "O número da parcela não foi informado!");

            pcl_numeroparcela = numeroParcela;
        }


        public void SetPcl_NumeroDias(int numeroDias)
        {
            // No check is made here, so zero or negative day counts are stored unchanged.
            pcl_numerodias = numeroDias;
        }

        public void SetPcl_PercParcela(decimal percentualParcela)
        {
            Guard.ParaValorValido(percentualParcela, "O percentual da parcela não foi informado!");
            pcl_percparcela = percentualParcela;
        }
    }
}
