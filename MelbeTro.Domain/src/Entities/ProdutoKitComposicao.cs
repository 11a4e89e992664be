/*
 * Links a kit product (pro_id, navigated as ProdutoKit) to one component product (pro_iditemkit,
 * navigated as ItemKit), with a quantity, an optional grade and a unit value. The constructor sets
 * only the three guarded values, so pkc_valorunitario starts at 0, prg_id at null and pkc_ativo at
 * false.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoKitComposicao : EntidadeSincro
    {
        [DataMember]
        public long pkc_id { get; set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public long pro_iditemkit { get; private set; }
        [DataMember]
        public decimal pkc_qtde { get; private set; }
        [DataMember]
        public decimal pkc_valorunitario { get; private set; }
        [DataMember]
        public long? prg_id { get; private set; }
        [DataMember]
        public bool pkc_ativo { get; set; }

        public virtual Produto ProdutoKit { get; set; }

        public virtual Produto ItemKit { get; set; }

        public virtual ProdutoGrade ProdutoGrade { get; set; }

        protected ProdutoKitComposicao() { }

        public ProdutoKitComposicao(long produtoId,long itemId,decimal quantidade)
        {
            SetPro_Id(produtoId);
            SetPkc_Item(itemId);
            SetPkc_Qtde(quantidade);                                   
        }
                                     
        public void SetPro_Id(long produtoId)
        {
            Guard.ParaIdValido(produtoId, "O ID do produto é inválido!");
            pro_id = produtoId;
        }
        public void SetPkc_Item(long itemId)
        {
            Guard.ParaIdValido(itemId, "O ID do item da composição é inválido!");
            pro_iditemkit = itemId;
        }
        /// <summary>
        /// The quantity passes through Guard.ParaValorValido before it is stored, and the property
        /// has a private setter, so any later change from outside the class has to come through
        /// here.
        /// </summary>
        public void SetPkc_Qtde(decimal quantidade)
        {
            Guard.ParaValorValido(quantidade, "A quantidade do item da composição informada é inválida!");
            pkc_qtde = quantidade;
        }


    }
}
