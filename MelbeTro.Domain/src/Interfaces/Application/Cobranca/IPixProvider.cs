/*
 * Declares a synchronous contract that turns a Pix charge command and a bank service configuration
 * into a CobrancaPix result.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;

namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    public interface IPixProvider
    {
        CobrancaPix GerarCobrancaPix(CobrancaPixCommand cob, BancoServicoConfig configBanco);
    }
}
