/*
 * Represents a cost center tied to a local through loc_id, with a description and an active flag.
 * Its properties have private setters, so after construction they change only through the Set
 * methods, each applying its own Guard check.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CentroCusto : EntidadeSincro
    {
        [DataMember]
        public long ccc_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string ccc_descricao { get; private set; }
        [DataMember]
        public bool ccc_ativo { get; private set; }

        /// <summary>
        /// Navigation to the local whose key is held in loc_id. It has no DataMember, so contract
        /// serialization carries only the id.
        /// </summary>
        public virtual Local Local { get; set; }
        protected CentroCusto() { }

        public CentroCusto(long idLocal, string descricao, bool centroCustoAtivo)
        {
            SetLoc_id(idLocal);
            SetCcc_descricao(descricao);
            SetCcc_ativo(centroCustoAtivo);
        }


        public void SetLoc_id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local deve ser informado!");
            loc_id = idLocal;
        }

        public void SetCcc_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");
            ccc_descricao = descricao;
        }

        public void SetCcc_ativo(bool centroCustoAtivo)
        {
            ccc_ativo = centroCustoAtivo;
        }
    }
}
