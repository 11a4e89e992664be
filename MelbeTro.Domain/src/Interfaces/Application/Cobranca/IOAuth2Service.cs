using MelbeTro.Domain.Entities.Cobranca;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using System.Threading;
using System.Threading.Tasks;

namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    /// <summary>
    /// Serviço responsável por obter uma autenthicação do tipo OAuth 2.0.
    /// </summary>
    public interface IOAuth2Service
    {

        /// <summary>
        /// Gets a token from the bank's service settings; the cancellation token may be left at
        /// default.
        /// </summary>
        Task<TokenResponse> ObterTokenAsync(BancoServicoConfig config, CancellationToken ct = default);
    }

}
