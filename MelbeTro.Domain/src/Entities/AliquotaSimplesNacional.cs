/*
 * Holds one Simples Nacional tax-rate percentage for a company in a given month and year, on top
 * of the EntidadeSincro base. The public constructor routes each argument through its Set method,
 * and every Set method hands the value to a Guard check before assigning it. The same checks
 * therefore apply when the object is created and on any later change made through these methods.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AliquotaSimplesNacional : EntidadeSincro
    {
        [DataMember]
        public long asn_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public int asn_mes { get; private set; }
        [DataMember]
        public int asn_ano { get; private set; }
        [DataMember]
        public decimal asn_percaliquota { get; private set; }

        public virtual Empresa Empresa { get; set; }

        protected AliquotaSimplesNacional() { }

        public AliquotaSimplesNacional(int codigoEmpresaAliquota, int mes, int ano, decimal percentualAliquota)
        {
            this.SetEmp_ID(codigoEmpresaAliquota);
            this.SetAsn_Mes(mes);
            this.SetAsn_Ano(ano);
            this.SetAsn_PercAliquota(percentualAliquota);
        }

        public void SetEmp_ID(int codigoEmpresa)
        {
            Guard.ParaIdValido(codigoEmpresa, "O código referente ao ID da empresa inválido!");
            this.emp_id = codigoEmpresa;
        }

        /// <summary>
        /// The range is passed as 1 and 12, so a value such as 13 reaches Guard.ValidarValoresEntre
        /// outside the bounds it is given.
        /// </summary>
        public void SetAsn_Mes(int mes)
        {
            var mesInicio = 1;
            var mesFim = 12;
            Guard.ValidarValoresEntre(mes, mesInicio, mesFim, "O mês deve estar entre 01 e 12");
            this.asn_mes = mes;
        }

        /// <summary>
        /// Years are bounded by 1900 and 2299 in the same way.
        /// </summary>
        public void SetAsn_Ano(int ano)
        {
            var anoInicio = 1900;
            var anoFim = 2299;
            Guard.ValidarValoresEntre(ano, anoInicio, anoFim, "O ano deve estar entre 1900 e 2299");
            this.asn_ano = ano;
        }

        public void SetAsn_PercAliquota(decimal percentualAliquota)
        {
            Guard.ParaValorNegativo(percentualAliquota, "O percentual da alíquota não é válido!");
            this.asn_percaliquota = percentualAliquota;
        }
    }
}
