/*
 * Card acquirer service: find one or list them by name and CNPJ, or add one from a DTO.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAdquirenteCartaoAppService
    {
        AdquirenteCartao Buscar(string nome, string cnpj);
        IQueryable<AdquirenteCartao> Listar(string nome, string cnpj);
        AdquirenteCartao Incluir(AdquirenteCartaoDTO dados);       
    }
}
