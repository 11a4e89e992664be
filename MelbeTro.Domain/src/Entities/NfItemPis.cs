/*
 * Carries the PIS figures of one invoice item. The constructor sets the CST before the sold
 * quantity and the rate amount, because those two setters read nps_cstpis. They call
 * Guard.ParaValorValido only when the value is present and the CST equals "03". The base,
 * percentage and tax value are stored without checks.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemPis
    {
        #region Construtores

        /// <summary>
        /// Skips the setters, so the CST stays null and no check has run.
        /// </summary>
        protected NfItemPis() { }

        /// <summary>
        /// Moving SetNps_cstpis after the last two calls would leave nps_cstpis null while they
        /// run, and their guards would then be skipped.
        /// </summary>
        public NfItemPis(long idNotaFiscalItem, string cstPis, decimal? valorBaseCalculoPis, decimal? percentualPis, decimal? valorPis, decimal? quantidadeVendido, decimal? valorAliquotaPis)
        {
            this.SetNfi_id(idNotaFiscalItem);
            this.SetNps_cstpis(cstPis);
            this.SetNps_valorbcpis(valorBaseCalculoPis);
            this.SetNps_percpis(percentualPis);
            this.SetNps_valorpis(valorPis);
            this.SetNps_qtdevendida(quantidadeVendido);
            this.SetNps_valoraliquotapis(valorAliquotaPis);
        }

        #endregion

        #region Propriedades

        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public string nps_cstpis { get; private set; }

        [DataMember]
        public decimal? nps_valorbcpis { get; private set; }

        [DataMember]
        public decimal? nps_percpis { get; private set; }

        [DataMember]
        public decimal? nps_valorpis { get; private set; }

        [DataMember]
        public decimal? nps_qtdevendida { get; private set; }

        [DataMember]
        public decimal? nps_valoraliquotapis { get; private set; }
        
        #endregion

        #region Relacionamentos

        /// <summary>
        /// This navigation property has no [DataMember], so it is not part of the serialized
        /// contract.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        #endregion

        #region Métodos

        public void SetNfi_id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código da nota fiscal do item é inválido!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNps_cstpis(string cstPis)
        {
            // The CST is stored exactly as given, with no trimming. A value such as " 03" or "3"
            // therefore does not match the "03" test in the later setters.
            Guard.ParaNullOuEmBranco(cstPis, "O CST do PIS não foi informado!");
            nps_cstpis = cstPis;
        }

        public void SetNps_valorbcpis(decimal? valorBaseCalculoPis)
        {
            // The base, percentage and PIS value are stored with no check, so null, zero and
            // negatives are kept.
            nps_valorbcpis = valorBaseCalculoPis;
        }

        public void SetNps_percpis(decimal? percentualPis)
        {
            nps_percpis = percentualPis;
        }

        public void SetNps_valorpis(decimal? valorPis)
        {
            nps_valorpis = valorPis;
        }

        public void SetNps_qtdevendida(decimal? quantidadeVendido)
        {
            // For example, CST "03" with quantity 5 calls the guard. CST "01" with quantity 5, or
            // CST "03" with null, stores the value unchecked. A later call uses whatever CST is
            // current at that moment.
            if (quantidadeVendido.HasValue && nps_cstpis == "03")
            {
                Guard.ParaValorValido(decimal.Parse(quantidadeVendido.ToString()), "A quantidade vendida deve ser informada");
            }

            nps_qtdevendida = quantidadeVendido;
        }

        public void SetNps_valoraliquotapis(decimal? valorAliquotaPis)
        {
            // Same rule as the sold quantity, tied to the current CST; the value is rebuilt from
            // text before the guard.
            if (valorAliquotaPis.HasValue && nps_cstpis == "03")
            {
                Guard.ParaValorValido(decimal.Parse(valorAliquotaPis.ToString()), "O valor da alíquota do Pis deve ser informada");

            }

            nps_valoraliquotapis = valorAliquotaPis;
        }

        #endregion
    }
}
