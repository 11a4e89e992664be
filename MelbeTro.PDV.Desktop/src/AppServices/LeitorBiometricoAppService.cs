/*
 * Opens the biometric forms modally and hands their outcome to the page as JSON.
 */
using MelbeTro.PDV.Desktop.Forms;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class LeitorBiometricoAppService
    {

        public string AbrirFormCadastroBiometrico()
        {
            var form = new FormCadastroBiometrico();
            // ShowDialog blocks until the form closes. Only DialogResult.OK returns the serialized
            // reading, and any other way of closing returns null.
            var result = form.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return JsonConvert.SerializeObject(form.retornoLeitura);
            }
            else
            {
                return null;
            }
        }

        public string AbrirFormLeitorBiometrico(long ClienteId)
        {
            // The client id goes to the form, whose authorized-person result follows the same
            // OK-or-null rule.
            var form = new FormLeitorBiometrico(ClienteId);
            var result = form.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return JsonConvert.SerializeObject(form.retornoPessoaAutorizada);
            }
            else
            {
                return null;
            }
        }

    }
}
