/*
 * Stores a natural person's driver's licence: number, category, issue date and expiry date, tied
 * to the person by id. Unlike the other entities here, it does not derive from EntidadeSincro. The
 * constructor sets each field through its setter. Only the person id and the licence number pass
 * through Guard checks.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaCnh
    {
        [DataMember]
        public long cnh_id { get; set; }
        [DataMember]
        public long pef_id { get; private set; }
        [DataMember]
        public string cnh_numero { get; private set; }
        /// <summary>
        /// Category and both dates are nullable, yet the constructor and setters take non-nullable
        /// values. These fields are null only when the protected constructor is used.
        /// </summary>
        [DataMember]
        public int? cnh_categoria { get; private set; }
        [DataMember]
        public DateTime? cnh_dataemissao { get; private set; }
        [DataMember]
        public DateTime? cnh_datavencimento { get; private set; }
        public virtual PessoaFisica PessoaFisica { get; set; }

        protected PessoaCnh() { }

        public PessoaCnh(
            long idPessoaFisica,
            string numeroCnh,
            int categoriaCnh,
            DateTime dataEmissaoCnh,
            DateTime dataVencimentoCnh)
        {
            SetPef_id(idPessoaFisica);
            SetCnh_numero(numeroCnh);
            SetCnh_categoria(categoriaCnh);
            SetCnh_dataEmissao(dataEmissaoCnh);
            SetCnh_dataVencimento(dataVencimentoCnh);
        }

        public void SetPef_id(long idPessoaFisica)
        {
            Guard.ParaIdValido(idPessoaFisica, "O código da pessoa física é inválido!");
            pef_id = idPessoaFisica;
        }

        /// <summary>
        /// Guard receives the number before it is stored, with the message shown if it is rejected;
        /// a rejected number leaves cnh_numero unchanged.
        /// </summary>
        public void SetCnh_numero(string numeroCnh)
        {
            Guard.ParaNullOuEmBranco(numeroCnh, "O número da CNH deve ser informado!");
            cnh_numero = numeroCnh;
        }

        public void SetCnh_categoria(int categoriaCnh)
        {
            cnh_categoria = categoriaCnh;
        }

        /// <summary>
        /// Both dates are stored as given, and neither setter compares issue with expiry.
        /// </summary>
        public void SetCnh_dataEmissao(DateTime dataEmissaoCnh)
        {
            cnh_dataemissao = dataEmissaoCnh;
        }

        public void SetCnh_dataVencimento(DateTime dataVencimentoCnh)
        {
            cnh_datavencimento = dataVencimentoCnh;
        }

    }
}
