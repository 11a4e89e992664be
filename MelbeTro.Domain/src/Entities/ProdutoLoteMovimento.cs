/*
 * Records a quantity movement for a ProdutoLote at a Local, optionally tied to a NotaFiscalItem.
 * The public constructor fills each field through its Set method, and those public setters are the
 * only way outside code can change the private-set fields; no value is validated.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ProdutoLoteMovimento : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public long plm_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long prl_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public long loc_id { get; private set; }

        /// <summary>
        /// Nullable in storage, but the constructor and SetNfi_id take a plain long, so instances
        /// built here always get a value; 0 is stored as 0, not as null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long? nfi_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal plm_qtde { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime plm_datamovimento { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public int plm_tipomovimento { get; private set; }

        /// <summary>
        /// No method here assigns plm_observacao, so it stays null for instances built with the
        /// constructor.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string plm_observacao { get; private set; }

        public virtual ProdutoLote ProdutoLote { get; set; }
        public virtual Local Local { get; set; }
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        protected ProdutoLoteMovimento() { }

        /// <summary>
        /// The first three parameters are all long (local, note item, lot), in a different order
        /// from the fields, so swapping them still compiles.
        /// </summary>
        public ProdutoLoteMovimento(long IdLocal, long idNotaFiscalItem, long idProdutoLote, decimal quantidade, int tipoMovimento, DateTime dataMovimento)
        {
            SetLoc_id(IdLocal);
            SetNfi_id(idNotaFiscalItem);
            SetPrl_id(idProdutoLote);
            SetNfl_qtde(quantidade);
            SetPlm_tipoMovimento(tipoMovimento);
            SetPlm_dataMovimento(dataMovimento);
        }

        public void SetLoc_id(long IdLocal)
        {
            this.loc_id = IdLocal;
        }

        public void SetNfi_id(long idNotaFiscalItem)
        {
            this.nfi_id = idNotaFiscalItem;
        }

        public void SetPrl_id(long idProdutoLote)
        {
            this.prl_id = idProdutoLote;
        }

        /// <summary>
        /// Stores the quantity as given, so zero or negative amounts pass unchanged.
        /// </summary>
        public void SetNfl_qtde(decimal quantidade)
        {
            this.plm_qtde = quantidade;
        }

        public void SetPlm_tipoMovimento(int tipoMovimento)
        {
            this.plm_tipomovimento = tipoMovimento;
        }

        public void SetPlm_dataMovimento(DateTime dataMovimento)
        {
            this.plm_datamovimento = dataMovimento;
        }
    }
}
