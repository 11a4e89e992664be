/*
 * Adds a fiscal validity item that pairs a product's current and new ICMS ids, or deletes one by
 * id.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVigenciaFiscalItemAppService
    {
        VigenciaFiscalItem Incluir(int IdVigencia, long IdProduto, long IdIcmAtual, long IdIcmNovo);
        bool Excluir(long vii_id);
    }
}
