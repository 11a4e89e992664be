/*
 * Declares the contract for instant payment charges: asynchronous generate, query and cancel, plus
 * synchronous record writes.
 */
using System;
using System.Threading.Tasks;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// Instant payment charges, always scoped by company; ConsultarPix and CancelarPix locate a
    /// charge by pxcId.
    /// </summary>
    public interface IPixAppService
    {
        /// <summary>
        /// Generation also takes the establishment code alongside the charge command.
        /// </summary>
        Task<PixCobranca> GerarPix(int codigoEmpresa, long codigoLocal, CobrancaPixCommand cob);
        Task<PixCobranca> ConsultarPix(int codigoEmpresa, long pxcId);
        Task<PixCobranca> CancelarPix(int codigoEmpresa, long pxcId);

        /// <summary>
        /// Alterar and Incluir run synchronously and take no company code; Alterar sets status,
        /// end-to-end id and time per revision.
        /// </summary>
        PixCobranca Alterar(long pxcId, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario);

        PixCobranca Incluir(long codigoLocal, long idFormaPagamento, string txid, string cnpjCpfDevedor, string nomeDevedor, decimal valor, string solicitacaoPagador, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario, string pixCopiaCola, string location);
    }
}
