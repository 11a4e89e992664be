/*
 * Both setters store the ValorHelper.Arredondar result with 2, and both getters apply it again.
 * These percentages therefore use 2, while pDif and pCredPres use 4.
 */
namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    using MelbeTro.Helpers;

    public class gRed
    {
        private decimal _pRedAliq;
        private decimal _pAliqEfet;

        public decimal pRedAliq
        {
            get { return ValorHelper.Arredondar(this._pRedAliq, 2); }
            set { this._pRedAliq = ValorHelper.Arredondar(value, 2); }
        }

        public decimal pAliqEfet
        {
            get { return ValorHelper.Arredondar(this._pAliqEfet, 2); }
            set { this._pAliqEfet = ValorHelper.Arredondar(value, 2); }
        }
    }
}
