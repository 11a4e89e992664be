/*
 * Event data carrying only a title for a menu input prompt; it is internal, so it is visible only
 * inside this assembly.
 */
using System;

namespace MelbeTro.PDV.Desktop.Entidades.TEF.Events
{
    internal class TEFSiTefExibeMenuInputEventArgs : EventArgs
    {
        public string Titulo { get; private set; }

        internal TEFSiTefExibeMenuInputEventArgs(string titulo)
        {
            this.Titulo = titulo;
        }
    }
}
