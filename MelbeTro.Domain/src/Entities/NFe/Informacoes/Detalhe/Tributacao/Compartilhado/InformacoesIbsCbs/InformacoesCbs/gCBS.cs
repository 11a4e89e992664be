/*
 * Holds an item's CBS rate and value plus optional deferral and reduction groups. The rate passes
 * through ValorHelper.Arredondar with 4 and the value with 2, both on set and on read.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs
{
    /// <summary>
    /// CBS: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gCBS
    {
        private decimal _pCBS;
        private decimal _vCBS;

        public decimal pCBS
        {
            get { return ValorHelper.Arredondar(this._pCBS, 4); }
            set { this._pCBS = ValorHelper.Arredondar(value, 4); }
        }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vCBS
        {
            get { return ValorHelper.Arredondar(this._vCBS, 2); }
            set { this._vCBS = ValorHelper.Arredondar(value, 2); }
        }
    }
}
