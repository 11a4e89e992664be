/*
 * Captures one fingerprint for enrolment. Ler is called by the FormLeituraDigital base. It opens
 * the reader and captures image and template. On success it stores them in retornoLeitura and
 * closes with OK. On any failure it shows the return code in lblMensagem and leaves the dialog
 * open.
 */
using System;
using System.Windows.Forms;
using ControliD;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// Lê uma digital no leitor biométrico (iDBio) para cadastro. Fecha com OK e a leitura em retornoLeitura.
    /// </summary>
    public class FormCadastroBiometrico : FormLeituraDigital
    {
        /// <summary>
        /// Null until a capture succeeds; read it only when the dialog returned OK.
        /// </summary>
        public RetornoLeituraDigitalDTO retornoLeitura { get; private set; }

        public FormCadastroBiometrico()
            : base("Cadastro de digital", "Posicione o dedo no leitor e clique em Ler digital.")
        {
        }

        protected override void Ler()
        {
            var retorno = CIDBio.Init();
            if (retorno == RetCode.SUCCESS)
            {
                retorno = new CIDBio().CaptureImageAndTemplate(out var template, out var imagem, out var largura, out var altura, out var qualidade);
                // Reached only after a successful Init and before the capture result is checked,
                // so the reader is released whether or not capture worked.
                CIDBio.Terminate();

                if (retorno == RetCode.SUCCESS)
                {
                    retornoLeitura = new RetornoLeituraDigitalDTO { retCode = retorno, base64 = template, imageBuf = imagem, width = largura, height = altura, quality = qualidade };
                    DialogResult = DialogResult.OK;
                    return;
                }
            }

            lblMensagem.Text = "Não foi possível ler a digital: " + retorno;
        }
    }
}
