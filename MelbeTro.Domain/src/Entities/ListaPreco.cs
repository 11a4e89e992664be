/*
 * Models a price list owned by a company and optionally a location. It has a name, validity dates,
 * and main, active and payment-discount flags. The public constructor sends its arguments through
 * the setter methods, so the company id and name checks in those setters also run during
 * construction. Location and dates are stored without checks. Only members marked DataMember,
 * including the item collection, take part in data contract serialization.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ListaPreco : EntidadeSincro
    {
        #region Atributos

        [DataMember]
        public long ltp_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public Nullable<long> loc_id { get; private set; }        

        [DataMember]
        public string ltp_nome { get; private set; }

        [DataMember]
        public Nullable<DateTime> ltp_datainicial { get; private set; }

        [DataMember]
        public Nullable<DateTime> ltp_datafinal { get; private set; }

        [DataMember]
        public bool ltp_principal { get; private set; }

        [DataMember]
        public bool ltp_ativa { get; private set; }

        [DataMember]
        public bool ltp_consideradescontopgto { get; private set; }

        [DataMember]
        public string codigo_integracao { get; set; }
           
        /// <summary>
        /// Has no DataMember, so the data contract serializer leaves it out. The same holds for
        /// ltp_codigo.
        /// </summary>
        public Nullable<int> ltp_tipo { get; set; }

        public Nullable<long> ltp_codigo { get; set; }

        #endregion

        #region Propriedades Virtuais

        /// <summary>
        /// None of these navigations except ListaPrecoItem carries DataMember, so only the item
        /// collection is serialized with the list.
        /// </summary>
        public virtual Empresa Empresa { get; set; }

        public virtual Local Local { get; set; }

        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; }

        public virtual ICollection<IntegracaoApi> IntegracaoApi { get; set; }

        public virtual ICollection<Cliente> Cliente { get; set; }

        public virtual ICollection<Vendedor> Vendedor { get; set; }

        [DataMember]
        public virtual ICollection<ListaPrecoItem> ListaPrecoItem { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Protected, so code outside the type hierarchy must use the constructor that runs the
        /// setter checks.
        /// </summary>
        protected ListaPreco() { }

        public ListaPreco(int codigoEmpresa, Nullable<long> codigoLocal, string listaNome, Nullable<DateTime> dataInicial, Nullable<DateTime> dataFinal, bool listaPrecoPrincipal, bool consideraDescontoPgto, bool listaAtiva)
        {
            SetEmp_id(codigoEmpresa);
            SetLoc_id(codigoLocal);
            SetLtp_nome(listaNome);
            SetLtp_dataInicial(dataInicial);
            SetLtp_dataFinal(dataFinal);
            SetLtp_listaPrincipal(listaPrecoPrincipal);
            SetLtp_listaAtiva(listaAtiva);
        }

        #endregion

        #region Setters

        public void SetEmp_id(int codigoEmpresa)
        {
            // emp_id is assigned only after Guard.ParaIdValido returns. If the guard throws, the
            // earlier value stays.
            Guard.ParaIdValido(codigoEmpresa, "O código do local é inválido!");
            emp_id = codigoEmpresa;
        }

        public void SetLoc_id(Nullable<long> codigoLocal)
        {
            // Null is accepted and stored without any check.
            loc_id = codigoLocal;
        }

        public void SetLtp_consideraDescontoPgto(bool consideraDescontoPagamento)
        {
            ltp_consideradescontopgto = consideraDescontoPagamento;
        }

        public void SetLtp_nome(string listaNome)
        {
            // Only presence is checked. The name is stored exactly as passed, with no trimming.
            Guard.ParaNullOuEmBranco(listaNome, "O nome da lista deve ser informada!");
            ltp_nome = listaNome;
        }

        public void SetLtp_dataInicial(Nullable<DateTime> dataInicial)
        {
            // Start and end dates are stored independently. Either may be null, and no check
            // compares one with the other.
            ltp_datainicial = dataInicial;
        }

        public void SetLtp_dataFinal(Nullable<DateTime> dataFinal)
        {
            ltp_datafinal = dataFinal;
        }

        public void SetLtp_listaPrincipal(bool listaPrecoPrincipal)
        {
            ltp_principal = listaPrecoPrincipal;
        }
     
        public void SetLtp_listaAtiva(bool listaAtiva)
        {
            ltp_ativa = listaAtiva;
        }

        #endregion
    }
}
