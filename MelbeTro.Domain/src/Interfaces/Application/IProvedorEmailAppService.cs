/*
 * Contract to add and edit email providers by server address, port and SSL flag. codigoLocal is
 * nullable.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProvedorEmailAppService
    {
        ProvedorEmail Incluir(long? codigoLocal, string nomeProvedor, string enderecoServidor, int portaServidor, bool utilizaSsl, string linkAjuda);

        /// <summary>
        /// Unlike Incluir, Editar takes no linkAjuda argument.
        /// </summary>
        ProvedorEmail Editar(long codigoProvedor, long? codigoLocal, string nomeProvedor, string enderecoServidor, int portaServidor, bool utilzaSsl);
    }
}
