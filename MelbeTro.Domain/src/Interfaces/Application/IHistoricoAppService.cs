using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IHistoricoAppService
    {
        /// <summary>
        /// Lista todos os históricos de acordo com os parametros passados
        /// </summary>
        IQueryable<Historico> ListarTodas(int codigoEmpresa, string filtro = null);

        /// <summary>
        /// Lista todos os históricos ativas
        /// </summary>
        IQueryable<Historico> ListarAtivos(int codigoEmpresa, int? tipoHistorico, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);

        /// <summary>
        /// Counts with the company and filter only, without the type filter used by ListarAtivos.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null);

        /// <summary>
        /// Inclui uma nova histórico
        /// </summary>
        Historico Incluir(int codigoEmpresa, string nomeHistorico, int tipoHistorico, bool historicoAtivo);

        /// <summary>
        /// Edita uma histórico conforme id passado
        /// </summary>
        Historico Editar(long codigoHistorico, int codigoEmpresa, string nomeHistorico, int tipoHistorico, bool historicoAtivo);


        /// <summary>
        /// Exclui uma histórico conforme id passado
        /// </summary>
        bool Excluir(long codigoHistorico);

        /// <summary>
        /// Searches the company's histories by name.
        /// </summary>
        IEnumerable<Historico> BuscarHistorico(int codigoEmpresa, string nomeHistorico);
    }
}
