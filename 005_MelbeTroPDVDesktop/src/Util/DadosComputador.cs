using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Dados do computador enviados ao ERP quando o PDV é registrado.
    /// </summary>
    public static class DadosComputador
    {
        public static string NomePC()
        {
            return Environment.MachineName;
        }

        public static string RetornarIP()
        {
            var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return ip?.ToString() ?? IPAddress.Loopback.ToString();
        }

        public static string RetornarCPU()
        {
            return Environment.ProcessorCount + " x " + (Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? (Environment.Is64BitOperatingSystem ? "64 bits" : "32 bits"));
        }

        public static string RetornarRAM()
        {
            return (new ComputerInfo().TotalPhysicalMemory / (1024 * 1024)) + " MB";
        }

        public static string RetornarEspacoDisco()
        {
            var disco = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
            return (disco.AvailableFreeSpace / (1024 * 1024 * 1024)) + " GB livres de " + (disco.TotalSize / (1024 * 1024 * 1024)) + " GB";
        }

        public static string RetornarResolucaoTela()
        {
            var tela = Screen.PrimaryScreen.Bounds;
            return tela.Width + "x" + tela.Height;
        }

        public static string RetornarOS()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
