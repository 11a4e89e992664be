/*
 * Links a cost center (ccc_id) to a management account (ctg_id), with an apportionment percentage
 * and a flag marking that percentage as fixed. Both ids go through Guard.ParaIdValido, while the
 * percentage and the flag are stored exactly as received.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CentroCustoContaGerencial : EntidadeSincro
    {
        [DataMember]
        public long ccg_id { get; set; }
        [DataMember]
        public long ccc_id { get; private set; }
        [DataMember]
        public long ctg_id { get; private set; }
        [DataMember]
        public decimal ccg_percentualrateio { get; private set; }
        [DataMember]
        public bool ccg_percentualfixo { get; private set; }



        /// <summary>
        /// Navigation properties for the two keys. They are not marked DataMember, so contract
        /// serialization carries only ccc_id and ctg_id.
        /// </summary>
        public virtual CentroCusto CentroCusto { get; set; }
        public virtual ContaGerencial ContaGerencial { get; set; }

        /// <summary>
        /// Parameterless construction skips both id guards.
        /// </summary>
        protected CentroCustoContaGerencial() { }

        public CentroCustoContaGerencial(long idCentroCusto, long idContaGerencial, decimal percentualRateio, bool percentualFixo)
        {
            SetCcc_id(idCentroCusto);
            SetCtg_id(idContaGerencial);
            SetCcg_percentualrateio(percentualRateio);
            SetCcg_percentualfixo(percentualFixo);
        }

        public void SetCcc_id(long idCentroCusto)
        {
            Guard.ParaIdValido(idCentroCusto, "O centro de custo deve ser informado!");
            ccc_id = idCentroCusto;
        }

        public void SetCtg_id(long idContaGerencial)
        {
            Guard.ParaIdValido(idContaGerencial, "A conta gerencial deve ser informada!");
            ctg_id = idContaGerencial;
        }

        /// <summary>
        /// The value is stored as given, so any decimal is accepted here, including zero or a
        /// negative one.
        /// </summary>
        public void SetCcg_percentualrateio(decimal percentualRateio)
        {
            ccg_percentualrateio = percentualRateio;
        }

        public void SetCcg_percentualfixo(bool percentualFixo)
        {
            ccg_percentualfixo = percentualFixo;
        }
    }
}
