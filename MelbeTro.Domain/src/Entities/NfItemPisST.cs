/*
 * Carries the PIS substitution figures of one invoice item. The base, percentage and value are
 * non-nullable and stored as given, so zero and negatives are kept. The sold quantity and the rate
 * amount are optional, and when present they pass Guard.ParaValorNegativo. No setter reads another
 * field, so the constructor's order only decides which check runs first.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemPisST
    {
        #region Construtores

        /// <summary>
        /// Skips the setters, leaving the id and all amounts at zero.
        /// </summary>
        protected NfItemPisST() { }

        public NfItemPisST(long idNotaFiscalItem, decimal valorBaseCalculoPisST, decimal percentualPisST, decimal valorPisST, decimal? quantidadeVendido, decimal? valorAliquotaPisST)
        {
            this.SetNfi_id(idNotaFiscalItem);
            this.SetNpt_valorbcpisst(valorBaseCalculoPisST);
            this.SetNpt_percpisst(percentualPisST);
            this.SetNpt_valorpisst(valorPisST);
            this.SetNpt_qtdevendida(quantidadeVendido);
            this.SetNpt_valoraliquotapisst(valorAliquotaPisST);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// The setter is private here, so the id can change only through SetNfi_id and its
        /// ParaIdValido check.
        /// </summary>
        [DataMember]
        public long nfi_id { get; private set; }

        [DataMember]
        public decimal npt_valorbcpisst { get; private set; }

        [DataMember]
        public decimal npt_percpisst { get; private set; }

        [DataMember]
        public decimal npt_valorpisst { get; private set; }

        [DataMember]
        public decimal? npt_qtdevendida { get; private set; }

        [DataMember]
        public decimal? npt_valoraliquotapisst { get; private set; }
        
        #endregion

        #region Relacionamentos

        /// <summary>
        /// This navigation property carries no [DataMember] and is not serialized with the amounts.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }
        #endregion

        #region Métodos

        public void SetNfi_id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código da nota fiscal item é inválido!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNpt_valorbcpisst(decimal valorBaseCalculoPisST)
        {
            // There is no guard on the three required amounts. The constructor always supplies a
            // value, zero included.
            npt_valorbcpisst = valorBaseCalculoPisST;
        }

        public void SetNpt_percpisst(decimal percentualPisST)
        {
            npt_percpisst = percentualPisST;
        }

        public void SetNpt_valorpisst(decimal valorPisST)
        {
            npt_valorpisst = valorPisST;
        }

        public void SetNpt_qtdevendida(decimal? quantidadeVendido)
        {
            // A null quantity skips the check and is stored as null. A present value is rebuilt
            // from its text before the guard.
            if (quantidadeVendido.HasValue)
            {
                Guard.ParaValorNegativo(decimal.Parse(quantidadeVendido.ToString()), "A quantidade vendida");
            }

            npt_qtdevendida = quantidadeVendido;
        }

        public void SetNpt_valoraliquotapisst(decimal? valorAliquotaPisST)
        {
            // Same handling as the sold quantity: only a present value is checked, and null is
            // kept.
            if (valorAliquotaPisST.HasValue)
            {
                Guard.ParaValorNegativo(decimal.Parse(valorAliquotaPisST.ToString()), "O valor da alíquota do Pis com substituição tributária");
            }

            npt_valoraliquotapisst = valorAliquotaPisST;
        }

        #endregion
    }
}
