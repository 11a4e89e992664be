/*
 * Holds the COFINS figures for one invoice item, keyed by nfi_id and linked to NotaFiscalItem.
 * Apart from nfi_id, every property has a private setter, so values can only be set through the
 * public constructor or the Set methods. The CST is stored first because the quantity and
 * rate-value setters read it: when it equals "03", those two values go to Guard.ParaValorValido
 * before they are assigned.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemCofins
    {
        [DataMember]
        public long nfi_id { get; set; }
        [DataMember]
        public string nco_cstcofins { get; private set; }
        [DataMember]
        public decimal? nco_valorbccofins { get; private set; }
        [DataMember]
        public decimal? nco_perccofins { get; private set; }
        [DataMember]
        public decimal? nco_valorcofins { get; private set; }
        [DataMember]
        public decimal? nco_qtdevendida { get; private set; }
        [DataMember]
        public decimal? nco_valoraliquotacofins { get; private set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// This constructor runs none of the Guard calls, so an instance made through it starts
        /// with a zero id and a null CST.
        /// </summary>
        protected NfItemCofins()
        { }

        public NfItemCofins(long idNotaFiscalItem, string cstCofins, decimal? valorBaseCalculoCofins, decimal? percentualCofins, decimal? valorCofins, decimal? quantidadeVendida, decimal? valorAliquotaCofins)
        {
            SetNfi_Id(idNotaFiscalItem);
            // The CST must be set before the next calls. SetNco_QtdeVendida and
            // SetNco_ValorAliquotaCofins compare nco_cstcofins to "03", so moving this line after
            // them would make both skip their check.
            SetNco_CstCofins(cstCofins);
            SetNco_ValorBcCofins(valorBaseCalculoCofins);
            SetNco_PercCofins(percentualCofins);
            SetNco_ValorCofins(valorCofins);
            SetNco_QtdeVendida(quantidadeVendida);
            SetNco_ValorAliquotaCofins(valorAliquotaCofins);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O número do item da nota fiscal não foi informado!");
            this.nfi_id = idNotaFiscalItem;
        }

        public void SetNco_CstCofins(string cstCofins)
        {
            Guard.ParaNullOuEmBranco(cstCofins, "O CST da cofins não foi informado!");
            this.nco_cstcofins = cstCofins;
        }

        /// <summary>
        /// Base, percentage and COFINS value are stored as given, null included. Nothing ties the
        /// value to base times percentage.
        /// </summary>
        public void SetNco_ValorBcCofins(decimal? valorBaseCalculoCofins)
        {
            this.nco_valorbccofins = valorBaseCalculoCofins;
        }

        public void SetNco_PercCofins(decimal? percentualCofins)
        {
            this.nco_perccofins = percentualCofins;
        }

        public void SetNco_ValorCofins(decimal? valorCofins)
        {
            this.nco_valorcofins = valorCofins;
        }
        public void SetNco_QtdeVendida(decimal? quantidadeVendida)
        {
            // The check uses the CST already held. If this runs before SetNco_CstCofins, or the
            // CST changes afterwards, it is not re-run. With any CST other than "03", a null
            // quantity is stored.
            if (nco_cstcofins == "03")
            {
                Guard.ParaValorValido(quantidadeVendida, "A quantidade vendida não foi informada!");
            }
            this.nco_qtdevendida = quantidadeVendida;
        }
        public void SetNco_ValorAliquotaCofins(decimal? valorAliquotaCofins)
        {
            if (nco_cstcofins == "03")
            {
                Guard.ParaValorValido(valorAliquotaCofins, "O valor da alíquota da cofins  não foi informado!");
            }
            this.nco_valoraliquotacofins = valorAliquotaCofins;
        }

    }
}
