/*
 * Holds the COFINS ST figures for one invoice item. Unlike the plain COFINS entity, base,
 * percentage and value are non-nullable. The constructor passes each value to
 * Guard.ParaValorValido, and the id to Guard.ParaIdValido, before storing it, in parameter order.
 * nct_qtdevendida and nct_valoraliquotacofinsst are declared nullable, but their setters take a
 * plain decimal, so through these methods they always receive a value.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemCofinsST
    {
        [DataMember]
        public long nfi_id { get; set; }
        [DataMember]
        public decimal nct_valorbccofinsst { get; private set; }
        [DataMember]
        public decimal nct_perccofinsst { get; private set; }
        [DataMember]
        public decimal nct_valorcofinsst { get; private set; }
        [DataMember]
        public decimal? nct_qtdevendida { get; private set; }
        [DataMember]
        public decimal? nct_valoraliquotacofinsst { get; private set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// This constructor skips every Guard call, so instances made here keep zeroed decimals and
        /// nulls in the two nullable fields.
        /// </summary>
        protected NfItemCofinsST()
        { }

        /// <summary>
        /// Each parameter maps to one Set call. No setter reads another field, so the order of
        /// these calls carries no dependency.
        /// </summary>
        public NfItemCofinsST(long idNotaFiscalItem, decimal baseCalculo, decimal percentual, decimal valorCofins, decimal quantidadeVendida,decimal valorAliquotaCofinsST)
        {
            SetNfi_Id(idNotaFiscalItem);
            SetNct_ValorBCCofinsST(baseCalculo);
            SetNct_PercCofinsST(percentual);
            SetNct_ValorCofinsST(valorCofins);
            SetNct_QtdeVendida(quantidadeVendida);
            SetNct_ValorAliquotaCofinsST(valorAliquotaCofinsST);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O número do item da nota fiscal é inválido!");
            this.nfi_id = idNotaFiscalItem;
        }

        public void SetNct_ValorBCCofinsST(decimal baseCalculo)
        {
            Guard.ParaValorValido(baseCalculo, "A base de cálculo da cofins ST não foi informada!");
            this.nct_valorbccofinsst = baseCalculo;
        }

        public void SetNct_PercCofinsST(decimal percentual)
        {
            Guard.ParaValorValido(percentual, "O percentual da cofins ST não foi informado!");
            this.nct_perccofinsst = percentual;
        }

        public void SetNct_ValorCofinsST(decimal valorCofins)
        {
            Guard.ParaValorValido(valorCofins, "O valor da cofins não foi informado!");
            this.nct_valorcofinsst = valorCofins;
        }

        public void SetNct_QtdeVendida(decimal quantidadeVendida)
        {
            Guard.ParaValorValido(quantidadeVendida, "A quantidade não foi informada!");
            this.nct_qtdevendida = quantidadeVendida;
        }

        public void SetNct_ValorAliquotaCofinsST(decimal valorAliquotaCofinsST)
        {
            Guard.ParaValorValido(valorAliquotaCofinsST, "O valor da alíquota da cofins ST não foi informado!");
            this.nct_valoraliquotacofinsst = valorAliquotaCofinsST;
        }
    }
}
