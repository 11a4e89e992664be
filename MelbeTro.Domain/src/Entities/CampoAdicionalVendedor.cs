/*
 * Places one CampoAdicional on a Vendedor layout with the field id, grid row and column, width,
 * required flag and HTML. Defaults from the constructor are row 0, column 0, width 6 and not
 * required. For instance, new CampoAdicionalVendedor(4, html, campoObrigatorio: true) sets row 0,
 * column 0 and width 6 and marks the field required. Guard checks cover only the id and the HTML.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalVendedor
    {
        #region Public Properties
        [DataMember]
        public long cav_id { get; set; }

        [DataMember]
        public long cac_id { get; private set; }

        /// <summary>
        /// Unchecked, so the default row 0 and negative rows are stored as given.
        /// </summary>
        [DataMember]
        public int cav_linha { get; private set; }

        [DataMember]
        public int cav_coluna { get; private set; }

        [DataMember]
        public int cav_tamanho { get; private set; }

        [DataMember]
        public bool cav_campoobrigatorio { get; private set; }

        [DataMember]
        public string cav_html { get; private set; }

        /// <summary>
        /// Not a DataMember, so it is excluded from data-contract serialization.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Bypasses all guards, leaving cav_html null until SetCav_html or a framework fills it.
        /// </summary>
        protected CampoAdicionalVendedor() { }

        public CampoAdicionalVendedor(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCav_linha(linha);
            SetCav_coluna(coluna);
            SetCav_tamanho(tamanho);
            SetCav_html(html);
            SetCav_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }

        public void SetCav_linha(int linha)
        {
            cav_linha = linha;
        }

        public void SetCav_coluna(int coluna)
        {
            cav_coluna = coluna;
        }

        public void SetCav_tamanho(int tamanho)
        {
            cav_tamanho = tamanho;
        }

        public void SetCav_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            cav_html = html;
        }

        public void SetCav_campoobrigatorio(bool campoObrigatorio)
        {
            cav_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
