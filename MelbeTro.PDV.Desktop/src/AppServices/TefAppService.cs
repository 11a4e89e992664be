/*
 * Drives card transactions through one ACBrTEFD component per service instance. The constructor
 * loads the server address, store code and terminal from this PDV's TefConfig row. The component's
 * Resp keeps the last response, so the confirm and non-confirm calls that read it must run on the
 * same instance as the IniciarTef they refer to.
 */
using System;
using System.Linq;
using ACBrFramework.TEFD;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Pagamentos com cartão pelo TEF (SiTef), com a configuração TefConfig deste PDV. As mensagens ao operador
    /// aparecem na página (swal) enquanto a transação corre.
    /// </summary>
    public class TefAppService
    {
        private readonly ACBrTEFD _tef = new ACBrTEFD();

        public TefAppService()
        {
            var pdv = new PdvAppService().RetornaDadosPdv();
            // With no PDV data or no TefConfig row, the component keeps its default settings.
            var config = pdv == null ? null : new RepositorioBase<TefConfig>(new BancoDados()).Consultar(t => t.pdv_id == pdv.pdv_id).FirstOrDefault();
            if (config != null)
            {
                _tef.EnderecoServidor = config.tef_enderecoservidor;
                _tef.CodigoLoja = config.tef_idloja;
                _tef.NumeroTerminal = config.tef_idterminal;
            }
        }

        public RetornoTransacaoTefDTO IniciarTef(decimal valor)
        {
            MostrarMensagem("Siga as instruções do PinPad...");
            // Activation is checked first, and the card charge runs only if it succeeds. Approval
            // requires both calls to succeed and the response to say the transaction was approved.
            var aprovado = _tef.ATV() && _tef.CRT(valor, "01", 0);
            if (!aprovado)
                MostrarMensagem(_tef.Resp.TextoEspecialOperador);
            return new RetornoTransacaoTefDTO(aprovado && _tef.Resp.TransacaoAprovada, _tef.Resp);
        }

        public void ConfirmarTransacaoSiTefInterativo(string cupom, string data, string hora)
        {
            // Confirms whatever transaction Resp currently holds. The cupom, data and hora
            // parameters are not used.
            _tef.CNF(_tef.Resp.Rede, _tef.Resp.NSU, _tef.Resp.Finalizacao);
        }

        public void NaoConfirmarTransacaoSiTefInterativo(string cupom, string data, string hora, string mensagem)
        {
            _tef.NCN(_tef.Resp.Rede, _tef.Resp.NSU, _tef.Resp.Finalizacao, mensagem);
        }

        public void NaoConfirmaTransacao(string rede, string nsu, string finalizacao)
        {
            // Takes the identifiers as arguments, so a response that was saved elsewhere can be
            // declined.
            _tef.NCN(rede, nsu, finalizacao, "");
        }

        public void FecharPopupTef()
        {
            var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            formPrincipal?.EvaluateJs("swal.close();");
        }

        public bool TesteSitefDLL()
        {
            var ativo = _tef.ATV();
            MostrarMensagem(ativo ? "TEF ativo." : _tef.Resp.TextoEspecialOperador);
            return ativo;
        }

        public Entidades.TEF.TEF MenuAdm(int funcao, string parametros)
        {
            // A successful run maps to RetInt 0 and statusTransacao 1, and a failed run to -1 and
            // 0. Each receipt copy is joined line by line with the platform newline.
            var executou = _tef.ADM(funcao, parametros);
            return new Entidades.TEF.TEF
            {
                RetInt = executou ? 0 : -1,
                viaCliente = string.Join(Environment.NewLine, _tef.Resp.ImagemComprovante1aVia),
                viaLoja = string.Join(Environment.NewLine, _tef.Resp.ImagemComprovante2aVia),
                statusTransacao = executou ? 1 : 0
            };
        }

        private static void MostrarMensagem(string mensagem)
        {
            var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            // Serializing the message turns it into a quoted JavaScript string literal with its
            // quotes escaped, ready to be passed to swal.
            formPrincipal?.EvaluateJs("swal('TEF', " + JsonConvert.SerializeObject(mensagem) + ");");
        }
    }
}
