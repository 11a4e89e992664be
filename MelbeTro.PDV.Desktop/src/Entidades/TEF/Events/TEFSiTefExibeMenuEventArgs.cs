/*
 * Event data for a TEF menu: the title and options are fixed when it is raised, and the handler
 * writes back ItemSelecionado or sets VoltarMenu.
 */
using System;

namespace MelbeTro.PDV.Desktop.Entidades.TEF.Events
{
    public class TEFSiTefExibeMenuEventArgs : EventArgs
    {
        public string Titulo { get; private set; }
        public string[] Opcoes { get; private set; }
        public int ItemSelecionado { get; set; }

        public bool VoltarMenu { get; set; }

        internal TEFSiTefExibeMenuEventArgs(string titulo, string[] opcoes)
        {
            this.Titulo = titulo;
            this.Opcoes = opcoes;
        }
    }
}
