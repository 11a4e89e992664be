using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs
{
    /// <summary>
    /// IBS da UF: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gIBSUF
    {
        private decimal _pIBSUF;
        private decimal _vIBSUF;

        public decimal pIBSUF
        {
            get { return ValorHelper.Arredondar(this._pIBSUF, 4); }
            set { this._pIBSUF = ValorHelper.Arredondar(value, 4); }
        }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vIBSUF
        {
            get { return ValorHelper.Arredondar(this._vIBSUF, 2); }
            set { this._vIBSUF = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// IBS do município: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gIBSMun
    {
        private decimal _pIBSMun;
        private decimal _vIBSMun;

        public decimal pIBSMun
        {
            get { return ValorHelper.Arredondar(this._pIBSMun, 4); }
            set { this._pIBSMun = ValorHelper.Arredondar(value, 4); }
        }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vIBSMun
        {
            get { return ValorHelper.Arredondar(this._vIBSMun, 2); }
            set { this._vIBSMun = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// Tributação regular (grupo gTribRegular); nothing fills it yet, so it is never written.
    /// </summary>
    public class gTribRegular
    {
    }

    /// <summary>
    /// Compras governamentais (grupo gTribCompraGov); nothing fills it yet, so it is never written.
    /// </summary>
    public class gTribCompraGov
    {
    }
}
