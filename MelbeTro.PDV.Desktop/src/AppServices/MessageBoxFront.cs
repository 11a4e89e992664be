/*
 * Shows a modal message box, then brings this form to the front and activates it; if any step
 * throws, a second box shows the exception message with a Hand icon.
 */
using System;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class MessageBoxFront : Form
    {
        public void MessageBoxShow(string mensagem, string titulo, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            try
            {
                System.Windows.Forms.MessageBox.Show(mensagem, titulo, buttons, icon);
                // Runs only after the first box is closed, because MessageBox.Show blocks until it
                // is dismissed.
                this.BringToFront();
                this.Activate();
            }
            catch (Exception Erro)
            {
                System.Windows.Forms.MessageBox.Show("Ocorreu um erro: " + Erro.Message, "Erro!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }
    }
}
