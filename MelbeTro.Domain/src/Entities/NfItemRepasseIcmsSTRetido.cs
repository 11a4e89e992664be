/*
 * Holds the retained ICMS substitution amounts passed on for one invoice item: origin, CST,
 * retained base and tax, and destination base and tax. The constructor runs each setter once and
 * casts the origin enum to int. The four amounts go through Guard.ParaValorValido and the CST
 * through Guard.ParaNullOuEmBranco. The origin is the only value stored without a check.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemRepasseIcmsSTRetido
    {
        #region Construtores

        /// <summary>
        /// Skips every setter, so an instance built this way has zero amounts and a null CST.
        /// </summary>
        protected NfItemRepasseIcmsSTRetido() { }

        public NfItemRepasseIcmsSTRetido(long idNotaFiscalitem, OrigemMercadoria origemMercadoria, string cst, decimal baseCalculoST, decimal valorIcmsST, decimal baseCalculoSTDestino, decimal valorIcmsSTDestino)
        {
            this.SetNfi_Id(idNotaFiscalitem);
            // The enum is cast to int, so any value reaches the int field unchecked, including one
            // outside the defined OrigemMercadoria members.
            this.SetNrp_OrigemMercadoria((int)origemMercadoria);
            this.SetNrp_Cst(cst);
            this.SetNrp_ValorBCSTRetida(baseCalculoST);
            this.SetNrp_ValorIcmsSTRetido(valorIcmsST);
            this.SetNrp_ValorBCSTDestino(baseCalculoSTDestino);
            this.SetNrp_ValorIcmsSTDestino(valorIcmsSTDestino);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Public setter, so the item id can also be assigned without SetNfi_Id's check.
        /// </summary>
        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public int nrp_origemmercadoria { get; private set; }

        [DataMember]
        public string nrp_cst { get; private set; }

        [DataMember]
        public decimal nrp_valorbcstretida { get; private set; }

        [DataMember]
        public decimal nrp_valoricmsstretido { get; private set; }

        [DataMember]
        public decimal nrp_valorbcstdestino { get; private set; }

        [DataMember]
        public decimal nrp_valoricmsstdestino { get; private set; }
        
        #endregion

        #region Métodos

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNrp_OrigemMercadoria(int origemMercadoria)
        {
            nrp_origemmercadoria = origemMercadoria;
        }

        public void SetNrp_Cst(string cst)
        {
            // The CST is required, but only null or blank is tested; no format is checked.
            Guard.ParaNullOuEmBranco(cst, "O CST do produto não foi informado!");
            nrp_cst = cst;
        }

        public void SetNrp_ValorBCSTRetida(decimal baseCalculoST)
        {
            // These amounts are non-nullable decimals, so each is passed straight to the guard
            // without the text round trip the nullable setters use.
            Guard.ParaValorValido(baseCalculoST, "A base de cálculo do ICMS ST retido não foi informado!");
            nrp_valorbcstretida = baseCalculoST;
        }

        public void SetNrp_ValorIcmsSTRetido(decimal valorIcmsST)
        {
            Guard.ParaValorValido(valorIcmsST, "O valor do ICMS ST retido não foi informado!");
            nrp_valoricmsstretido = valorIcmsST;
        }

        public void SetNrp_ValorBCSTDestino(decimal baseCalculoSTDestino)
        {
            // The destination base and tax are checked with the same guard as the retained pair.
            // No relation between the four amounts is enforced.
            Guard.ParaValorValido(baseCalculoSTDestino, "O valor da base de cálculo do ICMS ST destino não foi informado!");
            nrp_valorbcstdestino = baseCalculoSTDestino;
        }

        public void SetNrp_ValorIcmsSTDestino(decimal valorIcmsSTDestino)
        {
            Guard.ParaValorValido(valorIcmsSTDestino, "O valor do ICMS ST destino não foi informado!");
            nrp_valoricmsstdestino = valorIcmsSTDestino;
        }

        #endregion
    }
}
