/*
 * Holds firearm details for one product, keyed by the product's pro_id. The constructor stores the
 * indicator as an integer and sends the serial number, barrel and description through presence
 * checks. It does not set pro_id, so the link to the product comes from the pro_id property or the
 * Produto navigation.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoArma
    {
        /// <summary>
        /// ForeignKey("Produto") marks pro_id as the key of the Produto navigation property, so
        /// each record shares its id with one product.
        /// </summary>
        [DataMember]
        [ForeignKey("Produto")]
        public long pro_id { get; set; }

        [DataMember]
        public int paa_indicadorarmafogo { get; private set; }

        [DataMember]
        public string paa_numeroserie { get; private set; }

        [DataMember]
        public string paa_cano { get; private set; }

        [DataMember]
        public string paa_descricao { get; private set; }

        public virtual Produto Produto { get; set; }

        /// <summary>
        /// Lets derived types or reflection-based tools create an instance without the presence
        /// checks.
        /// </summary>
        protected ProdutoArma()
        {
        }

        public ProdutoArma(IndicadorArmaFogo produtoArmaFogoIndicador, string produtoArmaFogoNumeroSerie,string produtoArmaFogoCano, string produtoArmaFogoDescricao)
        {
            // The enum is cast to int here. The int setter below accepts any number, including
            // ones outside IndicadorArmaFogo.
            SetPaa_ProdutoArmaFogoIndicador((int)produtoArmaFogoIndicador);
            SetPaa_ProdutoArmaFogoNumeroSerie(produtoArmaFogoNumeroSerie);
            SetPaa_ProdutoArmaFogoCano(produtoArmaFogoCano);
            SetPaa_ProdutoArmaFogoDescricao(produtoArmaFogoDescricao);
        }

        public void SetPaa_ProdutoArmaFogoIndicador(int produtoArmaFogoIndicador)
        {
            paa_indicadorarmafogo = produtoArmaFogoIndicador;
        }

        public void SetPaa_ProdutoArmaFogoNumeroSerie(string produtoArmaFogoNumeroSerie)
        {
            // Runs first of the three checks. If it throws, the barrel and description are not
            // assigned.
            Guard.ParaNullOuEmBranco(produtoArmaFogoNumeroSerie, "Número de série da arma de fogo não foi informada !");
            paa_numeroserie = produtoArmaFogoNumeroSerie;
        }

        public void SetPaa_ProdutoArmaFogoCano(string produtoArmaFogoCano)
        {
            Guard.ParaNullOuEmBranco(produtoArmaFogoCano, "Cano da arma de fogo não foi informada !");
            paa_cano = produtoArmaFogoCano;
        }

        public void SetPaa_ProdutoArmaFogoDescricao(string produtoArmaFogoDescricao)
        {
            Guard.ParaNullOuEmBranco(produtoArmaFogoDescricao, "Descrição da arma de fogo não foi informada !");
            paa_descricao = produtoArmaFogoDescricao;
        }
    }
}
