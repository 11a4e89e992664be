/*
 * Creates and updates email provider records. Each method builds its own context and repository,
 * stages one change, then commits before returning, so every call is saved on its own. Editing
 * loads the record by its code and overwrites only the server address, provider name, port and SSL
 * flag.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class ProvedorEmailAppService: IProvedorEmailAppService
    {
        public ProvedorEmail Incluir(long? codigoLocal, string nomeProvedor, string enderecoServidor, int portaServidor, bool utilzaSsl, string linkAjuda)
        {
            var repProvedorEmail = new ProvedorEmailRepository(new MelbeTroContext());

            var provedorEmail = new ProvedorEmail(codigoLocal, nomeProvedor, enderecoServidor, portaServidor, utilzaSsl, linkAjuda);
 
            // Commit follows Inserir so the new provider is written before the entity is returned.
            repProvedorEmail.Inserir(provedorEmail);
            repProvedorEmail.Commit();

            return provedorEmail;
        }


        public ProvedorEmail Editar(long codigoProvedor, long? codigoLocal, string nomeProvedor, string enderecoServidor, int portaServidor, bool utilzaSsl)
        {
            var repProvedorEmail = new ProvedorEmailRepository(new MelbeTroContext());

            var provedorEmail = repProvedorEmail.BuscarPorId(codigoProvedor);

            // These four setters are the only fields this edit changes.
            provedorEmail.SetPem_EnderecoServidor(enderecoServidor);
            provedorEmail.SetPem_NomeProvedor(nomeProvedor);
            provedorEmail.SetPem_PortaServidor(portaServidor);
            provedorEmail.SetPem_UtilizaSSL(utilzaSsl);

            repProvedorEmail.Editar(provedorEmail);
            repProvedorEmail.Commit();

            return provedorEmail;
        }
    }
}
