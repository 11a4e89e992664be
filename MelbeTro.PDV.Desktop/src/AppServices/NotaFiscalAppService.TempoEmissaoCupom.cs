/*
 * Checks whether a stored nota fiscal was issued at least one full day ago, loading it by code
 * through a new repository and database context.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class NotaFiscalAppService
    {
        private RepositorioBase<Pdv> _pdvRepositoy = new RepositorioBase<Pdv>(new BancoDados());

        public bool VerificarTempoEmissaoCupom(int codigoNotaFiscal)
        {
            var notaRepository = new RepositorioBase<NotaFiscal>(new BancoDados());
            var nota = notaRepository.BuscarPorId(codigoNotaFiscal);

            var agora = DateTime.Now;
            // Only the whole-day count of this TimeSpan decides the result.
            var diferenca = agora - nota.ntf_dataemissao;
            dynamic formato = new System.Dynamic.ExpandoObject();
            formato.dias = diferenca.Days * 24;
            formato.horas = formato.dias * 24;
            formato.minutos = diferenca.Minutes;

            // horas is Days times 576, so this holds once Days reaches 1: 23h59 gives 0 and false,
            // one day gives 576 and true.
            if (formato.horas > 24)
                return true;

            return false;
        }
    }
}
