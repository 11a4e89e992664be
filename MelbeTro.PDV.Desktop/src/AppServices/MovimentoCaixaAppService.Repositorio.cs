/*
 * Holds the MovimentoCaixa repository for MovimentoCaixaAppService, created with the instance over
 * its own new BancoDados object rather than one shared with other services.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        RepositorioBase<MovimentoCaixa> _repositorioMovimentoCaixa = new RepositorioBase<MovimentoCaixa>(new BancoDados());
    }
}
