/*
 * Asks for manager authorization by showing FormPermissaoGerencial modally, and returns true only
 * when the dialog closes with OK; any other result, such as Cancel, gives false.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Forms;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PermissaoGerencialAppService
    {
        public bool SolicitarPermissaoGerencial()
        {
            FormPermissaoGerencial tela = new FormPermissaoGerencial();

            if (tela.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return true;

            return false;
        }
    }
}
