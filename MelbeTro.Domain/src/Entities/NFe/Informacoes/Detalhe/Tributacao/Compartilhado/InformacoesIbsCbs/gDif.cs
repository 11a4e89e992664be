/*
 * Pairs pDif with vDif. Each setter stores the Arredondar result, with 4 for pDif and 2 for vDif,
 * and each getter applies the same call again on read.
 */
namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    using MelbeTro.Helpers;

    public class gDif
    {
        private decimal _pDif;
        private decimal _vDif;

        public decimal pDif
        {
            get { return ValorHelper.Arredondar(this._pDif, 4); }
            set { this._pDif = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vDif
        {
            get { return ValorHelper.Arredondar(this._vDif, 2); }
            set { this._vDif = ValorHelper.Arredondar(value, 2); }
        }
    }
}
