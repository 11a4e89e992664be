using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.Formularios.Clientes;
using System.Windows.Forms;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades.Enumeradores;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
    }
}
