/*
 * Records a text occurrence against a product lot, with its inclusion date. The constructor
 * validates only the lot id, through Guard.ParaIdValido; the description and date are stored
 * exactly as passed, including a null description.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OcorrenciaLote
    {

        ///<summary>
        /// Construtor protected para entidade. Este construtor é necessário para o entity framework. 
        /// </summary>
        protected OcorrenciaLote() { }

        /// <summary>
        /// The lot id arrives as an int and widens to the long prl_id, so ids beyond the int range
        /// cannot be passed through this constructor.
        /// </summary>
        public OcorrenciaLote(int idProdutoLote, string descricao, DateTime dataInclusao)
        {
            SetPrl_id(idProdutoLote);
            SetOcl_descricao(descricao);
            SetOcl_datainclusao(dataInclusao);
        }

        /// <summary>
        /// The constructor does not set the key, so it stays 0 until it is assigned.
        /// </summary>
        [DataMember]
        public long ocl_id { get; set; }

        [DataMember]
        public long prl_id { get; private set; }

        [DataMember]
        public string ocl_descricao { get; private set; }

        [DataMember]
        public DateTime ocl_datainclusao { get; private set; }

        public virtual ProdutoLote ProdutoLote { get; set; }

        public void SetPrl_id(int idProdutoLote)
        {
            Guard.ParaIdValido(idProdutoLote, "O código do produto lote é inválido!");
            this.prl_id = idProdutoLote;
        }

        public void SetOcl_descricao(string descricao)
        {
            this.ocl_descricao = descricao;
        }

        public void SetOcl_datainclusao(DateTime dataInclusao)
        {
            this.ocl_datainclusao = dataInclusao;
        }
    }
}
