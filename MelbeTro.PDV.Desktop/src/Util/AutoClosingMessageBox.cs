/*
 * Shows a small modal window with the message and closes it from a timer after tempo milliseconds,
 * so the caller is blocked until then or until the operator closes it first.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Aviso ao operador que se fecha sozinho depois do tempo informado (em milissegundos).
    /// </summary>
    public static class AutoClosingMessageBox
    {
        public static void Show(string texto, string titulo, int tempo)
        {
            using (var aviso = new Form { Text = titulo, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(360, 90), TopMost = true })
            using (var relogio = new Timer { Interval = tempo })
            {
                aviso.Controls.Add(new Label { Text = texto, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                relogio.Tick += (s, e) => aviso.Close();
                relogio.Start();
                // ShowDialog blocks while still pumping messages, which is what lets this Windows
                // Forms timer fire; tempo below 1 makes the Interval setter throw.
                aviso.ShowDialog();
            }
        }
    }
}
