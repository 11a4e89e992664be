using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        /// <summary>
        /// A nota e a conta a receber do carnê em impressão, preenchidas pelo método chamado e lidas pelos
        /// modelos de impressão.
        /// </summary>
        private NotaFiscal notaFiscal;
        private ContaPagarReceber contaPagarReceber;
    }
}
