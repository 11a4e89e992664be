/*
 * Links one invoice item to one product lot and records the quantity taken from that lot. The lot
 * id and the quantity are checked as the constructor sets them in turn.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemLote
    {
        #region Construtores

        /// <summary>
        /// Skips the setters, so the ids and the quantity stay at zero with no checks.
        /// </summary>
        protected NfItemLote() { }

        public NfItemLote(long idNotaFiscalItem, long idProdutoLote, decimal quantidade)
        {
            this.SetNfi_id(idNotaFiscalItem);
            this.SetPrl_id(idProdutoLote);
            this.SetNfl_qtde(quantidade);
        }

        #endregion

        #region Propriedades

        [DataMember]
        public long nfl_id { get; set;}

        [DataMember]
        public long nfi_id { get; private set; }

        [DataMember]
        public long prl_id { get; private set; }

        [DataMember]
        public decimal nfl_qtde { get; private set; }
        
        #endregion

        #region Relacionamentos

        /// <summary>
        /// The navigation references have no [DataMember], so DataContractSerializer leaves them
        /// out; only the ids and the quantity are serialized.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        public virtual ProdutoLote ProdutoLote { get; set; }

        #endregion

        #region Métodos

        public void SetNfi_id(long idNotaFiscalItem)
        {
            // The item id is stored with no check, so zero is accepted.
            this.nfi_id = idNotaFiscalItem;
        }

        public void SetPrl_id(long idProdutoLote)
        {
            // The long id is formatted and parsed as an int before the guard runs. A value above
            // int.MaxValue makes int.Parse throw OverflowException before Guard.ParaIdValido is
            // reached.
            Guard.ParaIdValido(int.Parse(idProdutoLote.ToString()), "O código do produto lote é inválido!");
            this.prl_id = idProdutoLote;
        }

        public void SetNfl_qtde(decimal quantidade)
        {
            // The quantity is rebuilt from its text and then passed to Guard.ParaValorNegativo.
            Guard.ParaValorNegativo(decimal.Parse(quantidade.ToString()), "A quantidade do lote deve ser maior que Zero");
            this.nfl_qtde = quantidade;
        }

        #endregion
    }
}
