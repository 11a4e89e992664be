/*
 * Loads the service address list once, when the class is first used, and keeps it in a static
 * field.
 */
using System.Collections.Generic;
using System.Web;
using Microsoft.WindowsAzure.Storage.Table;
using MelbeTro.Agents.NFe;
using MelbeTro.Helpers;

namespace MelbeTro.Agents.NFe
{
    public static partial class Enderecador
    {
        private static readonly List<EnderecoServico> ListaEnderecos;

        static Enderecador()
        {
            // If loading throws, the type fails to initialize and every later use throws
            // TypeInitializationException.
            ListaEnderecos = CarregarUrlsServicos();
        }
    }
}
