/*
 * Places one CampoAdicional on a Fornecedor layout, storing the field id, its row, column and
 * width, a required flag and the HTML to render. Defaults from the constructor are row 0, column
 * 0, width 6 and not required. For example, new CampoAdicionalFornecedor(3, html, 2) gives row 2,
 * column 0 and width 6. Guard checks cover only the id and the HTML, while the remaining values
 * are stored as passed.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalFornecedor
    {
        #region Public Properties
        [DataMember]
        public long caf_id { get; set; }

        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public int caf_linha { get; private set; }

        [DataMember]
        public int caf_coluna { get; private set; }

        [DataMember]
        public int caf_tamanho { get; private set; }

        [DataMember]
        public bool caf_campoobrigatorio { get; private set; }

        [DataMember]
        public string caf_html { get; private set; }

        /// <summary>
        /// Carries no DataMember and is left out of data-contract serialization.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Protected, so outside code must use the checked constructor, while subclasses and
        /// reflection-based creation can still build an instance that skips the guards.
        /// </summary>
        protected CampoAdicionalFornecedor() { }

        /// <summary>
        /// The id's guard runs first and the HTML guard runs after the three layout setters.
        /// </summary>
        public CampoAdicionalFornecedor(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCaf_linha(linha);
            SetCaf_coluna(coluna);
            SetCaf_tamanho(tamanho);
            SetCaf_html(html);
            SetCaf_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }

        public void SetCaf_linha(int linha)
        {
            caf_linha = linha;
        }

        public void SetCaf_coluna(int coluna)
        {
            caf_coluna = coluna;
        }

        public void SetCaf_tamanho(int tamanho)
        {
            caf_tamanho = tamanho;
        }

        public void SetCaf_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            caf_html = html;
        }

        public void SetCaf_campoobrigatorio(bool campoObrigatorio)
        {
            caf_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
