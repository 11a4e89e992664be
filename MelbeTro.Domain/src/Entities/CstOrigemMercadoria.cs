/*
 * Holds a goods-origin code (orm_id), its description and the linked Produto collection. The
 * public constructor sends the description through the same guarded setter used for later edits,
 * so both paths apply the same check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class CstOrigemMercadoria : EntidadeSincro
    {
        [DataMemberAttribute]
        public string orm_id { get; set; }

        [DataMemberAttribute]
        public string orm_descricao { get; private set; }

        // - Propriedade de navegação
        public virtual ICollection<Produto> Produtos { get; set; }


        protected CstOrigemMercadoria() { }
        public CstOrigemMercadoria(string descricaoOrigemMercadoria)
        {
            SetOrm_descricaoCstOrigemMercadoria(descricaoOrigemMercadoria);
        }

        /// <summary>
        /// The guard runs before the assignment, so if it throws, orm_descricao keeps its previous
        /// value.
        /// </summary>
        public void SetOrm_descricaoCstOrigemMercadoria(string descricaoOrigemMercadoria)
        {
            Guard.ParaNullOuEmBranco(descricaoOrigemMercadoria, "A descrição da Origem do CST da Mercadoria não foi informada !");

            orm_descricao = descricaoOrigemMercadoria;
        }
    }
    
}
