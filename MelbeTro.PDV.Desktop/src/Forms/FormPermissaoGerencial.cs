/*
 * Guards an action behind the store's manager password, with all controls built in code. Confirmar
 * runs from the Confirmar button and from Enter through AcceptButton. It loads the LocaisEmpresa
 * row for Program.CodigoLocal and compares the CriptografiaHelper.Sha1 hash of the typed text with
 * loc_senhagerencial, closing with OK on a match. Cancel or Escape closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// Pede a senha gerencial da loja (LocaisEmpresa.loc_senhagerencial). Fecha com OK só quando a senha confere.
    /// </summary>
    public class FormPermissaoGerencial : Form
    {
        private readonly TextBox txtSenha = new TextBox { UseSystemPasswordChar = true, Location = new Point(12, 32), Width = 260 };
        private readonly Label lblMensagem = new Label { Location = new Point(12, 60), Width = 260, ForeColor = Color.Firebrick };

        public FormPermissaoGerencial()
        {
            Text = "Permissão gerencial";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(284, 120);

            var btnConfirmar = new Button { Text = "Confirmar", Location = new Point(116, 86) };
            // Giving the button a DialogResult makes a click close the dialog with Cancel without
            // a handler. Confirmar has none, so it closes only when Confirmar sets OK.
            var btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(197, 86) };
            btnConfirmar.Click += (s, e) => Confirmar();

            Controls.Add(new Label { Text = "Senha gerencial:", Location = new Point(12, 12), AutoSize = true });
            Controls.AddRange(new Control[] { txtSenha, lblMensagem, btnConfirmar, btnCancelar });
            AcceptButton = btnConfirmar;
            CancelButton = btnCancelar;
        }

        private void Confirmar()
        {
            var local = new RepositorioBase<LocaisEmpresa>(new BancoDados()).BuscarPorId(Program.CodigoLocal);

            // A missing location row counts as a wrong password, so the dialog never returns OK
            // when Program.CodigoLocal has no matching record.
            if (local != null && CriptografiaHelper.Sha1(txtSenha.Text) == local.loc_senhagerencial)
            {
                DialogResult = DialogResult.OK;
                return;
            }

            // The dialog stays open, and selecting the text lets the next attempt overwrite it.
            lblMensagem.Text = "A senha informada é INVÁLIDA!";
            txtSenha.SelectAll();
            txtSenha.Focus();
        }
    }
}
