// Plain stand-in for ACBrFramework.TEFD, the TEF (SiTef) card-terminal library: a device that can't be had here.
// It answers like a machine with no TEF client installed: every operation is refused and no transaction is approved.
using System;

namespace ACBrFramework.TEFD
{
    public class Resp
    {
        public bool TransacaoAprovada { get; set; }
        public decimal ValorTotal { get; set; }
        public string CodigoAutorizacaoTransacao { get; set; }
        public bool Credito { get; set; }
        public bool Debito { get; set; }
        public string Instituicao { get; set; }
        public string ModalidadeExtenso { get; set; }
        public string ModalidadePagto { get; set; }
        public string NSU { get; set; }
        public int ParceladoPor { get; set; }
        public int QtdParcelas { get; set; }
        public string Rede { get; set; }
        public string Finalizacao { get; set; }
        public string TextoEspecialOperador { get; set; }
        public string[] ImagemComprovante1aVia { get; set; } = new string[0];
        public string[] ImagemComprovante2aVia { get; set; } = new string[0];
    }

    public class ACBrTEFD : IDisposable
    {
        public const string MensagemSemTerminal = "Nenhum gerenciador TEF (SiTef) está ativo neste computador.";

        public string EnderecoServidor { get; set; }
        public string CodigoLoja { get; set; }
        public string NumeroTerminal { get; set; }
        public Resp Resp { get; private set; } = new Resp();

        /// <summary>Checks that the TEF client answers: there is none here.</summary>
        public bool ATV()
        {
            Resp = new Resp { TextoEspecialOperador = MensagemSemTerminal };
            return false;
        }

        public bool CRT(decimal valor, string indiceFPG, int documentoVinculado)
        {
            Resp = new Resp { ValorTotal = valor, TextoEspecialOperador = MensagemSemTerminal };
            return false;
        }

        public bool ADM(int funcao, string parametros)
        {
            Resp = new Resp { TextoEspecialOperador = MensagemSemTerminal };
            return false;
        }

        public bool CNF(string rede, string nsu, string finalizacao)
        {
            return false;
        }

        public bool NCN(string rede, string nsu, string finalizacao, string mensagem)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
