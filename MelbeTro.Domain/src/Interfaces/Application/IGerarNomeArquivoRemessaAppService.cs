using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGerarNomeArquivoRemessaAppService
    {
        /// <summary>
        /// Gera o nome do arquivo da Remessa
        /// </summary>
        string GerarNomeArquivoRemessa( string codigoBanco, string contaCorrente );
    }
}
