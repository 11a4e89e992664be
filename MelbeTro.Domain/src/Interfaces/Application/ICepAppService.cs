/*
 * Lists Cep entries matching a code and adds one for a city.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICepAppService
    {
        IQueryable<Cep> ListarCep(string cep);
        Cep Incluir(int codigoCidade, string descricaoCep);
    }
}
