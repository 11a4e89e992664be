using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ControliD;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// Lê uma digital e procura, entre as pessoas autorizadas ativas do cliente, a que tem essa digital cadastrada
    /// (pea_codigodigital). Fecha com OK e a pessoa em retornoPessoaAutorizada.
    /// </summary>
    public class FormLeitorBiometrico : Form
    {
        private readonly long _clienteId;
        private readonly Label lblMensagem = new Label { Location = new Point(12, 12), Size = new Size(300, 40) };

        public PessoaAutorizada retornoPessoaAutorizada { get; private set; }

        public FormLeitorBiometrico(long ClienteId)
        {
            _clienteId = ClienteId;
            Text = "Leitura de digital";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(324, 96);

            var btnLer = new Button { Text = "Ler digital", Location = new Point(156, 62) };
            var btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(237, 62) };
            btnLer.Click += (s, e) => Ler();

            lblMensagem.Text = "Peça à pessoa autorizada que posicione o dedo no leitor.";
            Controls.AddRange(new Control[] { lblMensagem, btnLer, btnCancelar });
            CancelButton = btnCancelar;
        }

        private void Ler()
        {
            var retorno = CIDBio.Init();
            if (retorno == RetCode.SUCCESS)
            {
                var leitor = new CIDBio();
                retorno = leitor.CaptureImageAndTemplate(out var template, out _, out _, out _, out _);
                if (retorno == RetCode.SUCCESS)
                {
                    var pessoas = new RepositorioBase<PessoaAutorizada>(new BancoDados())
                        .Consultar(p => p.ClienteId == _clienteId && p.pea_ativo && p.pea_codigodigital != null).ToList();

                    retornoPessoaAutorizada = pessoas.FirstOrDefault(p => leitor.MatchTemplates(template, p.pea_codigodigital, out var pontos) == RetCode.SUCCESS);
                }
                CIDBio.Terminate();

                if (retornoPessoaAutorizada != null)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                if (retorno == RetCode.SUCCESS)
                {
                    lblMensagem.Text = "Digital não encontrada entre as pessoas autorizadas do cliente.";
                    return;
                }
            }

            lblMensagem.Text = "Não foi possível ler a digital: " + retorno;
        }
    }
}
