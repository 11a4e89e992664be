/*
 * Links a Fornecedor row to a CampoAdicional row and stores one text value for that pair. Unlike
 * Fornecedor, it does not derive from EntidadeSincro. The constructor guards both ids before
 * storing the value, and the value may be null or empty. fca_id has a public setter and is left at
 * 0.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FornecedorCampoAdicional
    {
        [DataMember]
        public long fca_id { get; set; }
        [DataMember]
        public long for_id { get; private set; }
        [DataMember]
        public long cac_id { get; private set; }
        [DataMember]
        public string fca_valor { get; private set; }

        //EF
        public virtual Fornecedor Fornecedor { get; set; }

        public virtual CampoAdicional CampoAdicional { get; set; }

        protected FornecedorCampoAdicional() { }

        public FornecedorCampoAdicional(long idFornecedor, long idCampoAdicional, string valorCampoAdicional)
        {
            SetFor_id(idFornecedor);
            SetCac_id(idCampoAdicional);
            SetFac_valor(valorCampoAdicional);
        }

        public void SetFor_id(long idFornecedor)
        {
            Guard.ParaIdValido(idFornecedor, "O código do fornecedor deve ser informado!");

            for_id = idFornecedor;
        }

        public void SetCac_id(long idCampoAdicional)
        {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");

            cac_id = idCampoAdicional;
        }

        /// <summary>
        /// No guard: null, empty or text of any length is stored as given.
        /// </summary>
        public void SetFac_valor(string valorCampoAdicional)
        {
            fca_valor = valorCampoAdicional;
        }
    }
}
