/*
 * Event data for a field prompt: the handler fills Resposta and Digitado, while Mascara and Tipo
 * are read-only.
 */
using System;

namespace MelbeTro.PDV.Desktop.Entidades.TEF.Events
{
    public class TEFSiTefVeSPagueObtemCampoEventArgs : EventArgs
    {
        public string Titulo { get; set; }

        public string Mascara { get; }

        public char Tipo { get; }

        public string Resposta { get; set; }

        public bool Digitado { get; set; }
    }
}
