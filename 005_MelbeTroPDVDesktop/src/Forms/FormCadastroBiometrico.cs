using System;
using System.Drawing;
using System.Windows.Forms;
using ControliD;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// Lê uma digital no leitor biométrico (iDBio) para cadastro. Fecha com OK e a leitura em retornoLeitura.
    /// </summary>
    public class FormCadastroBiometrico : Form
    {
        private readonly Label lblMensagem = new Label { Location = new Point(12, 12), Size = new Size(300, 40) };

        public RetornoLeituraDigitalDTO retornoLeitura { get; private set; }

        public FormCadastroBiometrico()
        {
            Text = "Cadastro de digital";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(324, 96);

            var btnLer = new Button { Text = "Ler digital", Location = new Point(156, 62) };
            var btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(237, 62) };
            btnLer.Click += (s, e) => Ler();

            lblMensagem.Text = "Posicione o dedo no leitor e clique em Ler digital.";
            Controls.AddRange(new Control[] { lblMensagem, btnLer, btnCancelar });
            CancelButton = btnCancelar;
        }

        private void Ler()
        {
            var retorno = CIDBio.Init();
            if (retorno == RetCode.SUCCESS)
            {
                retorno = new CIDBio().CaptureImageAndTemplate(out var template, out var imagem, out var largura, out var altura, out var qualidade);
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
