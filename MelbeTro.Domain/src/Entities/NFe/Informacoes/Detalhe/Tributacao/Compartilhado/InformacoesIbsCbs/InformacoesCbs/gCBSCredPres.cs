/*
 * Both the setter and the getter of each amount pass it through ValorHelper.Arredondar, with 4 for
 * pCredPres and 2 for the two v-amounts. Since the setters are the only writers, the private
 * fields hold only values already passed through that call.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs
{
    public class gCBSCredPres
    {
        private decimal _pCredPres;
        private decimal _vCredPres;
        private decimal _vCredPresCondSus;

        /// <summary>
        /// A plain int, stored as given with no Arredondar step.
        /// </summary>
        public int cCredPres { get; set; }

        public decimal pCredPres
        {
            get { return ValorHelper.Arredondar(this._pCredPres, 4); }
            set { this._pCredPres = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vCredPres
        {
            get { return ValorHelper.Arredondar(this._vCredPres, 2); }
            set { this._vCredPres = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCredPresCondSus
        {
            get { return MelbeTro.Helpers.ValorHelper.Arredondar(this._vCredPresCondSus, 2); }
            set { this._vCredPresCondSus = MelbeTro.Helpers.ValorHelper.Arredondar(value, 2); }
        }
    }
}
