/*
 * Places one CampoAdicional on a Cliente layout: it stores the field id, a row, a column and a
 * width, a required flag and the field's HTML. The constructor defaults to row 0, column 0, width
 * 6 and not required, so new CampoAdicionalCliente(5, html) yields those values with cac_id 5.
 * Only the id and the HTML pass through Guard checks; row, column and width accept any int, zero
 * and negatives included.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicionalCliente
    {
        #region Public Properties
        /// <summary>
        /// Public setter, so cal_id can be assigned without going through any guard.
        /// </summary>
        [DataMember]
        public long cal_id { get; set; }

        [DataMember]
        public long cac_id { get; private set; }

        [DataMember]
        public int cal_linha { get; private set; }

        [DataMember]
        public int cal_coluna { get; private set; }

        [DataMember]
        public int cal_tamanho { get; private set; }

        [DataMember]
        public bool cal_campoobrigatorio { get; private set; }

        [DataMember]
        public string cal_html { get; private set; }

        /// <summary>
        /// No DataMember, so the linked CampoAdicional is not part of the data contract.
        /// </summary>
        public virtual CampoAdicional CampoAdicional { get; set; }

        #endregion Public Properties

        #region Constructors

        protected CampoAdicionalCliente() { }

        /// <summary>
        /// The id is checked before the HTML, and the layout values in between are stored without
        /// checks.
        /// </summary>
        public CampoAdicionalCliente(long IdCampoAdicional, string html, int linha = 0, int coluna = 0, int tamanho = 6, bool campoObrigatorio = false)
        {
            SetCac_id(IdCampoAdicional);
            SetCal_linha(linha);
            SetCal_coluna(coluna);
            SetCal_tamanho(tamanho);
            SetCal_html(html);
            SetCal_campoobrigatorio(campoObrigatorio);
        }
        #endregion Constructors

        #region Set Property

        public void SetCac_id(long IdCampoAdicional)
        {
            Guard.ParaIdValido(IdCampoAdicional, "O código do campo adicional deve ser informado!");
            cac_id = IdCampoAdicional;
        }
        
        public void SetCal_linha(int linha)
        {
            cal_linha = linha;
        }

        public void SetCal_coluna(int coluna)
        {
            cal_coluna = coluna;
        }

        public void SetCal_tamanho(int tamanho)
        {
            cal_tamanho = tamanho;
        }

        public void SetCal_html(string html)
        {
            Guard.ParaNullOuEmBranco(html, "O HTML deve ser informado!");
            cal_html = html;
        }

        public void SetCal_campoobrigatorio(bool campoObrigatorio)
        {
            cal_campoobrigatorio = campoObrigatorio;
        }
        #endregion Set Property
    }
}
