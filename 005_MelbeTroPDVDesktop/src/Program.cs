using System;

namespace MelbeTro.PDV.Desktop
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
        }
    }
}
