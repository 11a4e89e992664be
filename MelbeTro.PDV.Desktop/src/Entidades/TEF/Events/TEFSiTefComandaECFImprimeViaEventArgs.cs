/*
 * Event data asking a handler to print one receipt copy; the handler answers only through
 * RetornoECF, the sole settable property.
 */
using System;
using MelbeTro.PDV.Desktop.Enums.TEF;

namespace MelbeTro.PDV.Desktop.Entidades.TEF.Events
{
    public class TEFSiTefComandaECFImprimeViaEventArgs : EventArgs
    {
        public TipoRelatorio TipoRelatorio { get; }
        public int Via { get; }
        public string[] ImagemComprovante { get; }
        public bool RetornoECF { get; set; }
    }
}
