/*
 * ICMS percentage record for an origin and destination state pair. The public constructor applies
 * the three setters, so Guard.ParaNullOuEmBranco checks both state strings and
 * Guard.ParaValorNegativo checks the percentage before they are stored. These properties have
 * private setters, so after construction they change only through the Set methods and their
 * checks.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AliquotaBase : EntidadeSincro
    {
        protected AliquotaBase()
        {
            
        }

        public AliquotaBase(string ufOrigem, string ufDestino, decimal percentualIcms)
        {
            SetAlb_ufOrigem(ufOrigem);
            SetAlb_ufDestino(ufDestino);
            SetAlb_percIcms(percentualIcms);
        }

        #region[Propriedades]

            [DataMember]
            public long alb_id { get; set; }
            [DataMember]
            public string alb_uforigem { get; private set; }
            [DataMember]
            public string alb_ufdestino { get; private set; }
            [DataMember]
            public decimal alb_percicms { get; private set; }
		    
        #endregion

        #region[Metodos]

            public void SetAlb_ufOrigem(string ufOrigem)
            {
                Guard.ParaNullOuEmBranco(ufOrigem, "O estado de origem deve ser informado!");
                alb_uforigem = ufOrigem;
            }
            public void SetAlb_ufDestino(string ufDestino)
            {
                Guard.ParaNullOuEmBranco(ufDestino, "O estado de destino deve ser informado!");
                alb_ufdestino = ufDestino;
            }
            public void SetAlb_percIcms(decimal percentualIcms)
            {
                // The Guard call comes before the assignment, so if it throws, alb_percicms keeps
                // its previous value.
                Guard.ParaValorNegativo(percentualIcms, "O percentual do icms não é válido!");
                alb_percicms = percentualIcms;
            }

        #endregion
    }
}
