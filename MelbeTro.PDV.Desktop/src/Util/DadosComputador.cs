/*
 * Collects facts about the machine running the PDV: name, IPv4 address, processors, memory, free
 * disk space, screen resolution and OS version. Each is an independent static call with no shared
 * state.
 */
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
            // Picks the first IPv4 address that is not loopback; with none, for example with only
            // IPv6, it returns 127.0.0.1.
            var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return ip?.ToString() ?? IPAddress.Loopback.ToString();
        }

        public static string RetornarCPU()
        {
            // Example: with 4 logical processors and PROCESSOR_IDENTIFIER unset on a 64-bit
            // system, this gives "4 x 64 bits".
            return Environment.ProcessorCount + " x " + (Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? (Environment.Is64BitOperatingSystem ? "64 bits" : "32 bits"));
        }

        /// <summary>Memória em MB, como o ERP a guarda (pdv_ram).</summary>
        public static int RetornarRAM()
        {
            // Integer division truncates: 8,589,934,592 bytes give 8192 MB.
            return (int)(new ComputerInfo().TotalPhysicalMemory / (1024 * 1024));
        }

        /// <summary>Espaço livre em GB, como o ERP o guarda (pdv_disco).</summary>
        public static int RetornarEspacoDisco()
        {
            // Measures the drive that holds the program's folder, not necessarily the system
            // drive; 500 MB free truncates to 0 GB.
            var disco = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
            return (int)(disco.AvailableFreeSpace / (1024 * 1024 * 1024));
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
