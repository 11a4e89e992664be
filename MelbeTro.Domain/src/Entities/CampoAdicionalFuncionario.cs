/*
 * Places one CampoAdicional on a Funcionario layout with its grid position, width, required flag
 * and HTML. Defaults from the constructor are row 0, column 0, width 6 and not required, so
 * passing only an id and HTML gives a not-required field at row 0, column 0, six units wide. Only
 * cac_id and cfa_html are guarded. Row, column and width take any int unchecked, zero and
 * negatives included.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalFuncionario
    {
        #region Public Properties
        [DataMember]
        public long cfa_id { get; set; }

        /// <summary>
        /// Private setter, so after construction only SetCac_id can change it, and SetCac_id
        /// applies the id guard.
        /// </summary>
        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public int cfa_linha { get; private set; }

        [DataMember]
        public int cfa_coluna { get; private set; }

        [DataMember]
        public int cfa_tamanho { get; private set; }

        /// <summary>
        /// Defaults to false when the constructor's last argument is omitted.
        /// </summary>
        [DataMember]
        public bool cfa_campoobrigatorio { get; private set; }

        [DataMember]
        public string cfa_html { get; private set; }

        /// <summary>
        /// No DataMember, so the related CampoAdicional stays out of the data contract.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        protected CampoAdicionalFuncionario() { }

        public CampoAdicionalFuncionario(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCfa_linha(linha);
            SetCfa_coluna(coluna);
            SetCfa_tamanho(tamanho);
            SetCfa_html(html);
            SetCfa_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }

        public void SetCfa_linha(int linha)
        {
            cfa_linha = linha;
        }

        public void SetCfa_coluna(int coluna)
        {
            cfa_coluna = coluna;
        }

        public void SetCfa_tamanho(int tamanho)
        {
            cfa_tamanho = tamanho;
        }

        public void SetCfa_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            cfa_html = html;
        }

        public void SetCfa_campoobrigatorio(bool campoObrigatorio)
        {
            cfa_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
