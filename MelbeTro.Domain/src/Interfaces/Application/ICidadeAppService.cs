/*
 * City lookups by CEP, state or IBGE code, a DTO of city data for a CEP, and adding a city whose
 * IBGE code may be null.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICidadeAppService
    {
        IEnumerable<CidadeDTO> buscaCidadeCep(string cep);
        Cidade Incluir(int codigoEstado, string nomeCidade, int? codigoIbge, string cep);
        IQueryable<Cidade> buscaCidadeEstado(int estId);
        IQueryable<Cidade> buscaCidade(int ibge);
        DadosCidadeDTO retornaDadosCidade(string cep);
    }
}
