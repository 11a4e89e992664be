/*
 * Places one CampoAdicional on a Produto layout, keeping the field id, row, column, width, a
 * required flag and the HTML. Defaults from the constructor are row 0, column 0, width 6 and not
 * required; new CampoAdicionalProduto(8, html, 1, 2, 12) sets row 1, column 2 and width 12. Checks
 * apply only to the id and the HTML through Guard. The layout numbers and the flag are stored
 * exactly as given.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalProduto
    {
        #region Public Properties
        [DataMember]
        public long cap_id { get; set; }

        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public int cap_linha { get; private set; }

        [DataMember]
        public int cap_coluna { get; private set; }

        /// <summary>
        /// Any int is accepted, with 6 used when the constructor argument is omitted.
        /// </summary>
        [DataMember]
        public int cap_tamanho { get; private set; }

        [DataMember]
        public bool cap_campoobrigatorio { get; private set; }

        [DataMember]
        public string cap_html { get; private set; }

        /// <summary>
        /// Not marked DataMember, so data-contract serialization omits it.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Creates an instance without the guarded setters, leaving cap_html null and cac_id 0
        /// until they are set.
        /// </summary>
        protected CampoAdicionalProduto() { }

        public CampoAdicionalProduto(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCap_linha(linha);
            SetCap_coluna(coluna);
            SetCap_tamanho(tamanho);
            SetCap_html(html);
            SetCap_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }
        
        public void SetCap_linha(int linha)
        {
            cap_linha = linha;
        }

        public void SetCap_coluna(int coluna)
        {
            cap_coluna = coluna;
        }

        public void SetCap_tamanho(int tamanho)
        {
            cap_tamanho = tamanho;
        }

        public void SetCap_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            cap_html = html;
        }

        public void SetCap_campoobrigatorio(bool campoObrigatorio)
        {
            cap_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
