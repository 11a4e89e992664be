/*
 * Declares the per-bank Pix strategy. CodigoBanco identifies the implementation and Configurar
 * receives the bank service configuration. Async methods create a charge from a command, query or
 * cancel one by txid, and start a refund.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;
using System.Threading.Tasks;

namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    public interface IServicoPixStrategy
    {
        string CodigoBanco { get; }
        void Configurar(BancoServicoConfig _configServico);
        Task<CobrancaPix> GerarPixAsync(CobrancaPixCommand cob);
        Task<ConsultaCobrancaPix> ConsultarPixAsync(string txid);
        Task<ConsultaCobrancaPix> CancelarPixAsync(string txid);
        Task DevolverPixAsync();
    }
}
