/*
 * Describes a unit of measure by code, description and number of decimal places, linked to
 * products and product units. The public constructor sends each value through a setter that runs a
 * Guard check before storing it. The protected constructor leaves everything at its default with
 * no checks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class UnidadeMedida : EntidadeSincro
    {
        #region Propriedades

        /// <summary>
        /// ump_id has a public setter, so assigning it directly skips the blank check in
        /// SetUmp_UnidadeCodigo.
        /// </summary>
        [DataMember]        
        public string ump_id { get; set; }

        [DataMember]        
        public string ump_descricao { get; private set; }
        
        [DataMember]
        public int ump_casasdecimais { get; private set; }

        #endregion

        #region Propriedades de Navegacao
        public virtual ICollection<Produto> Produtos { get; set; }
        public virtual ICollection<ProdutoUnidade> ProdutoUnidades { get; set; }
        #endregion

        #region Construtores

        protected UnidadeMedida() { }

        public UnidadeMedida(string codigoUnidadeMedida, string unidadeDescricao, int unidadeCasasDecimais)
        {
            SetUmp_UnidadeCodigo(codigoUnidadeMedida);
            SetUmp_UnidadeDescricao(unidadeDescricao);
            SetUmp_UnidadeCasasDecimais(unidadeCasasDecimais);
        }

        #endregion

        #region Métodos de Set
        public void SetUmp_UnidadeCodigo(string unidadeCodigo)
        {
            Guard.ParaNullOuEmBranco(unidadeCodigo, "Código da Unidade de Medida não Informado!");

            this.ump_id = unidadeCodigo;
        }

        public void SetUmp_UnidadeDescricao(string unidadeDescricao)
        {
            Guard.ParaNullOuEmBranco(unidadeDescricao, "Descrição da Unidade de medida não informada !");

            this.ump_descricao = unidadeDescricao;
        }

        public void SetUmp_UnidadeCasasDecimais(int unidadeCasasDecimais)
        {
            // The int is cast to decimal to pass it to Guard.ParaValorValido. The conversion is
            // exact, so 3 is checked as 3m and stored as 3.
            Guard.ParaValorValido((decimal)unidadeCasasDecimais, "Casa decimais da unidade de medida é inválido !");

            this.ump_casasdecimais = unidadeCasasDecimais;
        }

        #endregion
    }
}
