/*
 * Carries only the item's tax value, passed through ValorHelper.Arredondar with 2 on set and on
 * read; a new instance holds 0.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIs
{
    /// <summary>
    /// Imposto Seletivo do item (grupo UB01).
    /// </summary>
    public class IS
    {
        private decimal _vIS;

        public decimal vIS
        {
            get { return ValorHelper.Arredondar(this._vIS, 2); }
            set { this._vIS = ValorHelper.Arredondar(value, 2); }
        }
    }
}
