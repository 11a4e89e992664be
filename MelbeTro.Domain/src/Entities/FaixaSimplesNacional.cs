/*
 * Holds one revenue band with its rate and company type. Each of the four setters checks its value
 * with Guard.ParaValorNegativo before storing it. The constructor takes the type as
 * TipoContribuinte and stores it as an int.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FaixaSimplesNacional : EntidadeSincro
    {
        [DataMember]
        public int fsn_id { get; set; }

        [DataMember]
        public decimal fsn_faturamentoinicial { get; private set; }

        [DataMember]
        public decimal fsn_faturamentofinal { get; private set; }

        [DataMember]
        public decimal fsn_percaliquota { get; private set; }

        [DataMember]
        public int fsn_tipoempresa { get; private set; }


        //Mapeamento entity framework
        protected FaixaSimplesNacional() { }

        //Método construtor
        public FaixaSimplesNacional(decimal faturamentoInicial, decimal faturamentoFinal,
            decimal aliquota, TipoContribuinte tipoEmpresa)
        {
            SetFsn_FaturamentoInicial(faturamentoInicial);
            SetFsn_FaturamentoFinal(faturamentoFinal);
            SetFsn_PercAliquota(aliquota);
            // The enum is cast to its integer value, so renumbering TipoContribuinte changes the
            // meaning of stored bands.
            SetFsn_TipoEmpresa((int)tipoEmpresa);
        }

        public void SetFsn_FaturamentoInicial(decimal faturamentoInicial)
        {
            Guard.ParaValorNegativo(faturamentoInicial, "Faturamento não é válido!");
            this.fsn_faturamentoinicial = faturamentoInicial;
        }

        /// <summary>
        /// Checked separately from the initial bound; this class never compares the two.
        /// </summary>
        public void SetFsn_FaturamentoFinal(decimal faturamentoFinal)
        {
            Guard.ParaValorNegativo(faturamentoFinal, "Faturamento não é válido!");
            this.fsn_faturamentofinal = faturamentoFinal;
        }

        public void SetFsn_PercAliquota(decimal aliquota)
        {
            Guard.ParaValorNegativo(aliquota, "O percentual da alíquota não é válido!");
            this.fsn_percaliquota = aliquota;
        }

        public void SetFsn_TipoEmpresa(int tipoempresa)
        {
            // Accepts any int that passes the check, including values that are not defined in
            // TipoContribuinte, since this public setter takes a plain int.
            Guard.ParaValorNegativo(tipoempresa, "O tipo de empresa está inválido!");
            this.fsn_tipoempresa = tipoempresa;
        }
    }
}
