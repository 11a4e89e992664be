/*
 * Contract for Pix charges of a company. GerarPix and ConsultarPix call the bank and then store
 * the result. Incluir and Alterar only write the local record, with the Pix status passed as an
 * int.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPixAppService
    {
        Task<PixCobranca> GerarPix(int codigoEmpresa, long codigoLocal, CobrancaPixCommand cob);

        PixCobranca Alterar(long pxcId, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario);

        PixCobranca Incluir(long codigoLocal, long idFormaPagamento, string txid, string cnpjCpfDevedor, string nomeDevedor, decimal valor, string solicitacaoPagador, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario, string pixCopiaCola, string location);

        Task<PixCobranca> ConsultarPix(int codigoEmpresa, long pxcId);
    }
}
