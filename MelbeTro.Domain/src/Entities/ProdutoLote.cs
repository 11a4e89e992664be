/*
 * Represents a product batch with expiry and manufacturing dates, a batch number, extra
 * information and an active flag. The public constructor fills only pro_id and the expiry date.
 * The other fields have private setters and no Set method, so on objects built through that
 * constructor they keep their defaults: DateTime.MinValue, null and false.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoLote : EntidadeSincro
    {
        [DataMember]
        public long prl_id { get; set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public DateTime prl_datavencimento { get; private set; }
        [DataMember]
        public DateTime prl_datafabricacao { get; private set; }
        [DataMember]
        public string prl_numerolote { get; private set; }
        [DataMember]
        public string prl_infoadicional { get; private set; }
        [DataMember]
        public bool prl_ativo { get; private set; }

        public virtual Produto produto { get; set; }

        protected ProdutoLote() { }
        public ProdutoLote(long idProduto, DateTime dataVencimento, decimal quantidade)
        {
            SetPro_id(idProduto);
            SetPrl_datavencimento(dataVencimento);
        }

        public void SetPro_id(long idProduto)
        {
            Guard.ParaIdValido(int.Parse(idProduto.ToString()), "O código do produto é inválido!");
            pro_id = idProduto;
        }

        /// <summary>
        /// Stores the expiry date as given; it is not checked against the manufacturing date or any
        /// range.
        /// </summary>
        public void SetPrl_datavencimento(DateTime dataVencimento)
        {
            prl_datavencimento = dataVencimento;
        }
    }
}
