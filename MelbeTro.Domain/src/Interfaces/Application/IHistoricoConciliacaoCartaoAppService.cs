using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IHistoricoConciliacaoCartaoAppService
    {
        /// <summary>
        /// Lista todas as Conciliações Realizadas
        /// </summary>
        IQueryable<HistoricoConciliacaoCartaoDTO> Listar(long codigoLocal, bool apenasAtivos = true);

        /// <summary>
        /// Lista todas as Conciliações Realizadas
        /// </summary>
        IQueryable<HistoricoConciliacaoCartaoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true);

        /// <summary>
        /// Counts by location and filter for paging.
        /// </summary>
        int TotalRegistros(long codigoLocal, string filtro = null);

        /// <summary>
        /// Busca uma Conciliação conforme código passado
        /// </summary>
        HistoricoConciliacaoCartao Buscar(long codigoLocal, long codigoBandeiraCartaoEmpresa);

        /// <summary>
        /// Inclui uma histórico
        /// </summary>
        HistoricoConciliacaoCartao Incluir(long codigoLocal, MelbeTro.Domain.Entities.HistoricoConciliacaoCartao dados);

        /// <summary>
        /// Lista todos os recebimentos conciliados
        /// </summary>
		IQueryable<RecebimentoCartaoDTO> ListarRecebimentosConciliados(long codigoLocal, long historicoConciliacaoId);
    }
}
