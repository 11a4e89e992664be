using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Data.Local;
using System.Windows.Forms;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
    }
}
