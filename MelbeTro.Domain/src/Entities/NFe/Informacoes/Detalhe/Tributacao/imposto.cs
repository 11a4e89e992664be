using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Municipal;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao
{
    /// <summary>
    /// Tributos incidentes no item (grupo M). ICMS (goods) and ISSQN (services) exclude each
    /// other; a null group is left out of the XML.
    /// </summary>
    public class imposto
    {
        private decimal? _vTotTrib;

        public decimal? vTotTrib
        {
            get { return ValorHelper.Arredondar(this._vTotTrib, 2); }
            set { this._vTotTrib = ValorHelper.Arredondar(value, 2); }
        }

        public ICMS ICMS { get; set; }

        public IPI IPI { get; set; }

        public ISSQN ISSQN { get; set; }

        public PIS PIS { get; set; }

        public COFINS COFINS { get; set; }

        public ICMSUFDest ICMSUFDest { get; set; }

        public IS IS { get; set; }

        public IBSCBS IBSCBS { get; set; }

        public bool ShouldSerializevTotTrib() { return vTotTrib.HasValue; }
    }
}
