/*
 * Records one withholding applied to an invoice item: which retention table, which type, and the
 * base, rate and amount. The constructor sets the two ids, then the type, then the three amounts.
 * The ids pass Guard.ParaIdValido, the type passes Guard.ValidarValoresEntre with bounds 1 and 9,
 * and the amounts pass Guard.ParaValorNegativo. The amount is never computed from base and rate,
 * so the three values are stored independently.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemRetencao
    {
        #region Construtores

        /// <summary>
        /// Skips the setters, so the ids, the type and the amounts stay at zero.
        /// </summary>
        protected NfItemRetencao() { }

        public NfItemRetencao(long idNotaFiscalItem, long idTabelaRetencao, int tipoRetencao, decimal baseCalculo, decimal percentual, decimal valor)
        {
            this.SetNfi_id(idNotaFiscalItem);
            this.SetNfr_tabelaRetencao(idTabelaRetencao);
            this.SetNfr_tipoRetencao(tipoRetencao);
            this.SetNfr_BaseCalculo(baseCalculo);
            this.SetNfr_Percentual(percentual);
            this.SetNfr_Valor(valor);
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Public setter, and the constructor never assigns it, so it stays zero until set
        /// elsewhere.
        /// </summary>
        [DataMember]
        public long nfr_id { get; set; }

        [DataMember]
        public long nfi_id { get; private set; }

        [DataMember]
        public long tar_id { get; private set; }

        [DataMember]
        public int nfr_tiporetencao { get; private set; }

        [DataMember]
        public decimal nfr_basecalculo { get; private set; }

        [DataMember]
        public decimal nfr_percentual { get; private set; }

        [DataMember]
        public decimal nfr_valor { get; private set; }

        [DataMember]
        public bool? nfr_retidofonte { get; private set; }

        /// <summary>
        /// Public setter; the constructor leaves it null.
        /// </summary>
        [DataMember]
        public bool? nfr_inddeduznota { get; set; }

        #endregion

        #region Relacionamentos
        /// <summary>
        /// Neither navigation property has [DataMember], so only the ids and values are serialized.
        /// </summary>
        public virtual TabelaRetencao TabelaRetencao { get; set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        #endregion

        #region Métodos
        public void SetNfi_id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código da nota fiscal item é inválido!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNfr_tabelaRetencao(long idTabelaRetencao)
        {
            Guard.ParaIdValido(idTabelaRetencao, "O código da nota fiscal item é inválido!");
            tar_id = idTabelaRetencao;
        }

        public void SetNfr_tipoRetencao(int tipoRetencao)
        {
            // The bounds passed are 1 and 9, so for example 0 or 10 falls outside the range handed
            // to the guard.
            Guard.ValidarValoresEntre(tipoRetencao, 1, 9, "O tipo de retenção não esta entre 1 e 9!");
            nfr_tiporetencao = tipoRetencao;
        }

        public void SetNfr_BaseCalculo(decimal baseCalculo)
        {
            // Each amount is checked on its own. For example, base 1000, rate 1.5 and value 20 all
            // pass to the guard separately even though 1000 × 1.5% is 15.
            Guard.ParaValorNegativo(baseCalculo, "base de calculo retido");
            nfr_basecalculo = baseCalculo;
        }

        public void SetNfr_Percentual(decimal percentual)
        {
            Guard.ParaValorNegativo(percentual, "O percentual");
            nfr_percentual = percentual;
        }

        public void SetNfr_Valor(decimal valor)
        {
            Guard.ParaValorNegativo(valor, "O valor retido");
            nfr_valor = valor;
        }

        #endregion
    }
}
