/*
 * Loads the PDV settings stored in the local ConfigPdv table and copies them into a ConfigPdvDTO
 * for the rest of the application.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ConfigPdvAppService
    {
        /// <summary>
        /// método para retornar as configurações do pdv.
        /// </summary>
        /// <returns></returns>
        public ConfigPdvDTO RetornaConfiguracao()
        {
            RepositorioBase<ConfigPdv> repositorioConfigPdv = new RepositorioBase<ConfigPdv>(new BancoDados());
            // Only the first stored row is used. With an empty table, DefaultIfEmpty yields a
            // single null, so FirstOrDefault returns null instead of throwing.
            ConfigPdv configPdv = repositorioConfigPdv.ListarTodos().DefaultIfEmpty().FirstOrDefault();
            if (configPdv == null)
            {
                // When no configuration row exists, callers get a DTO holding only default
                // property values, not null.
                return new ConfigPdvDTO();
            }
            // This is a field-by-field copy, and ModeloRelatorio is cast to int for the DTO. A
            // setting added to ConfigPdv must also be copied here to reach callers.
            return new ConfigPdvDTO()
            {
                TipoPdv = configPdv.TipoPdv,
                UtilizaPreVenda = configPdv.UtilizaPreVenda,
                PortaPreVenda = configPdv.PortaPreVenda,
                PortaBalanca = configPdv.PortaBalanca,
                VelocidadePortaBalanca = configPdv.VelocidadePortaBalanca,
                ModeloBalanca = configPdv.ModeloBalanca,
                DigitoInicialBalanca = configPdv.DigitoInicialBalanca,
                TamanhoCodBarrasBalanca = configPdv.TamanhoCodBarrasBalanca,
                BalancaCodBarProdutoInicio = configPdv.BalancaCodBarProdutoInicio,
                BalancaCodBarProdutoFim = configPdv.BalancaCodBarProdutoFim,
                BalancaCodBarPesoValorInicio = configPdv.BalancaCodBarPesoValorInicio,
                BalancaCodBarPesoValorFim = configPdv.BalancaCodBarPesoValorFim,
                BalancaCodBarPesoOuValor = configPdv.BalancaCodBarPesoOuValor,
                BalancaCodBarCasasDecimais = configPdv.BalancaCodBarCasasDecimais,
                ModeloRelatorio = (int)configPdv.ModeloRelatorio,
                IdRelatorioCarne = configPdv.IdRelatorioCarne,
                IdRelatorioOrcamento = configPdv.IdRelatorioOrcamento
            };
        }
    }
}
