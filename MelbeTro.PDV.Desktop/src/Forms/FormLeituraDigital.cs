using System.Drawing;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// O diálogo das leituras no leitor biométrico (iDBio): uma mensagem ao operador e os botões Ler digital e Cancelar.
    /// Cada leitura diz, em Ler, o que faz com a digital.
    /// </summary>
    public abstract class FormLeituraDigital : Form
    {
        protected readonly Label lblMensagem = new Label { Location = new Point(12, 12), Size = new Size(300, 40) };

        protected FormLeituraDigital(string titulo, string mensagem)
        {
            Text = titulo;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(324, 96);

            var btnLer = new Button { Text = "Ler digital", Location = new Point(156, 62) };
            var btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(237, 62) };
            btnLer.Click += (s, e) => Ler();

            lblMensagem.Text = mensagem;
            Controls.AddRange(new Control[] { lblMensagem, btnLer, btnCancelar });
            CancelButton = btnCancelar;
        }

        protected abstract void Ler();
    }
}
