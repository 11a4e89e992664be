using System.Net.NetworkInformation;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Diz se o computador está em rede, antes das chamadas às APIs do ERP.
    /// </summary>
    public static class Internet
    {
        public static bool Conectado()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
