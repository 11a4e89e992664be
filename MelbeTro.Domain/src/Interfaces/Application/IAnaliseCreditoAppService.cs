/*
 * Credit analysis: computes a limit, and adds, edits or removes analyses.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAnaliseCreditoAppService
    {
        decimal? GerarLimiteCredito(int codigoEmpresa, DTO.API.AnaliseCredito dados);
        Entities.AnaliseCredito Incluir(Entities.AnaliseCredito analise);
        /// <summary>
        /// With a dynamic argument, the Incluir overload is chosen at run time.
        /// </summary>
        Entities.AnaliseCredito Incluir(dynamic dados);
        bool Excluir(long codigoCliente);
        Entities.AnaliseCredito Editar(long codigoCliente, Entities.AnaliseCredito dadosEditar);
    }
}
