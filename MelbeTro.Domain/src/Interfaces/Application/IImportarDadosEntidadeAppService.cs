/*
 * Imports a dados string into a named entidade and returns ValidacaoImportacaoDTO.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IImportarDadosEntidadeAppService
    {
        MelbeTro.Domain.DTO.ValidacaoImportacaoDTO Importar(int empresa, long local, string entidade, string dados);
    }
}
