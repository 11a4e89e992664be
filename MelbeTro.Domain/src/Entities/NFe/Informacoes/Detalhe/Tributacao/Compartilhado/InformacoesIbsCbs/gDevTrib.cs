/*
 * The private backing member is an auto-property rather than a field, and both the setter and the
 * getter apply ValorHelper.Arredondar with 2.
 */
namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    using MelbeTro.Helpers;

    public class gDevTrib
    {
        private decimal _vDevTrib { get; set; }
        public decimal vDevTrib
        {
            get { return ValorHelper.Arredondar(this._vDevTrib, 2); }
            set { this._vDevTrib = ValorHelper.Arredondar(value, 2); }
        }
    }
}
