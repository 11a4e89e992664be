/*
 * Places one CampoAdicional on a Transportador layout: it stores the field id, the row and column
 * position, the width, whether the field is required, and its HTML. Defaults from the constructor
 * are row 0, column 0, width 6 and not required. Only the id and the HTML are guarded, the id
 * first. Row, column and width can hold zero, negatives or any other int.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalTransportador
    {
        #region Public Properties
        /// <summary>
        /// Public setter, so cat_id can be assigned outside the Set methods and without a guard.
        /// </summary>
        [DataMember]
        public long cat_id { get; set; }

        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public int cat_linha { get; private set; }

        [DataMember]
        public int cat_coluna { get; private set; }

        [DataMember]
        public int cat_tamanho { get; private set; }

        [DataMember]
        public bool cat_campoobrigatorio { get; private set; }

        [DataMember]
        public string cat_html { get; private set; }

        /// <summary>
        /// Carries no DataMember and is not sent in the data contract.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        protected CampoAdicionalTransportador() { }

        /// <summary>
        /// Calling SetCat_html later runs the same blank-value guard again, so replacing the HTML
        /// keeps the rule the constructor enforces.
        /// </summary>
        public CampoAdicionalTransportador(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCat_linha(linha);
            SetCat_coluna(coluna);
            SetCat_tamanho(tamanho);
            SetCat_html(html);
            SetCat_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }

        public void SetCat_linha(int linha)
        {
            cat_linha = linha;
        }

        public void SetCat_coluna(int coluna)
        {
            cat_coluna = coluna;
        }

        public void SetCat_tamanho(int tamanho)
        {
            cat_tamanho = tamanho;
        }

        public void SetCat_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            cat_html = html;
        }

        public void SetCat_campoobrigatorio(bool campoObrigatorio)
        {
            cat_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
