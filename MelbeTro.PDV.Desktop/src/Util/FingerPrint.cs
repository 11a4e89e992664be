using System;
using System.Security.Cryptography;
using System.Text;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Identificação deste computador (pdv_registro), enviada ao ERP quando o PDV é registrado: um hash dos dados
    /// da máquina, o mesmo a cada execução no mesmo computador.
    /// </summary>
    public static class FingerPrint
    {
        public static string Value()
        {
            var dados = string.Join("|", DadosComputador.NomePC(), DadosComputador.RetornarCPU(), DadosComputador.RetornarOS(), Environment.UserDomainName);
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(dados));
                var texto = BitConverter.ToString(hash).Replace("-", "");
                return string.Join("-", texto.Substring(0, 4), texto.Substring(4, 4), texto.Substring(8, 4), texto.Substring(12, 4), texto.Substring(16, 4));
            }
        }
    }
}
