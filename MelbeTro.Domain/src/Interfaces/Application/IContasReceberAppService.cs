/*
 * Declares ContaPagarReceber creation, ParcelaDTO listing, receipt and removal, each scoped by a
 * local code. Parcelas are passed as dynamic data.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContasReceberAppService
    {
        ContaPagarReceber Incluir(long codigoLocal, dynamic parcelas);

        IQueryable<ParcelaDTO> Listar(long codigoLocal, string filtroSinal);

        bool EfetuarRecebimento(long codigoLocal, dynamic parcelas);

        bool Excluir(long codigoRecebimento);
    }
}
