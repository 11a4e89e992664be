/*
 * Records export details for one invoice item: drawback, export registration number, an NF-e key
 * and the exported quantity. The constructor takes the item id as an int and widens it to the long
 * nfi_id. Drawback and registration number go through Guard.ParaNullOuEmBranco, while the key and
 * quantity are stored as given.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemExportacao
    {
        /// <summary>
        /// This is the only property with a public setter, and the constructor does not assign it,
        /// so a newly constructed instance holds zero here.
        /// </summary>
        [DataMember]
        public long nie_id { get; set; }
        [DataMember]
        public long nfi_id { get; private set; }
        [DataMember]
        public string nie_drawback { get; private set; }
        [DataMember]
        public string nie_numeroregistroexportacao { get; private set; }
        [DataMember]
        public string nie_chavenfe { get; private set; }
        [DataMember]
        public decimal nie_qtdeitemexportacao { get; private set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        protected NfItemExportacao() { }

        public NfItemExportacao(int idNotaFiscalItem, string drawBack, string numeroRegistroExportacao, string chaveNfe, decimal quantidadeItemExportacao)
        {
            SetNfi_id(idNotaFiscalItem);
            SetNie_drawback(drawBack);
            SetNie_numeroRegistroExportacao(numeroRegistroExportacao);
            SetNie_chavenfe(chaveNfe);
            SetNie_qtdeitemexportacao(quantidadeItemExportacao);
        }

        public void SetNfi_id(int idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código da nota fiscal item deve ser informado!");
            this.nfi_id = idNotaFiscalItem;
        }
        public void SetNie_drawback(string drawBack)
        {
            Guard.ParaNullOuEmBranco(drawBack, "O drawback deve ser informado!");
            this.nie_drawback = drawBack;
        }

        public void SetNie_numeroRegistroExportacao(string numeroRegistroExportacao)
        {
            Guard.ParaNullOuEmBranco(numeroRegistroExportacao, "O número do registro de exportação deve ser informado!");
            this.nie_numeroregistroexportacao = numeroRegistroExportacao;
        }

        /// <summary>
        /// The key is not checked: null, empty or any length is stored as is.
        /// </summary>
        public void SetNie_chavenfe(string chaveNfe)
        {
            this.nie_chavenfe = chaveNfe;
        }

        /// <summary>
        /// The quantity gets no Guard call, so zero or negative values are accepted.
        /// </summary>
        public void SetNie_qtdeitemexportacao(decimal quantidadeItemExportacao)
        {
            this.nie_qtdeitemexportacao = quantidadeItemExportacao;
        }
    }
}
