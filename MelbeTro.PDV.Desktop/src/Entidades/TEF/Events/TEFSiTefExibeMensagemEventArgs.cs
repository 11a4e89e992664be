/*
 * Event data for a message the TEF flow wants shown: the operation and text are fixed when it is
 * created, and the handler answers through ModalResult.
 */
using System;
using MelbeTro.PDV.Desktop.Enums.TEF;

namespace MelbeTro.PDV.Desktop.Entidades.TEF.Events
{
    public class TEFSiTefExibeMensagemEventArgs : EventArgs
    {
        public OperacaoMensagem Operacao { get; private set; }
        public string Mensagem { get; private set; }

        public ModalResult ModalResult { get; set; }

        internal TEFSiTefExibeMensagemEventArgs(OperacaoMensagem operacao, string mensagem)
        {
            this.Operacao = operacao;
            this.Mensagem = mensagem;
        }
    }
}
