/*
 * Creates and searches postal-code records through one context. That context is either passed in
 * or created by the constructor, and every call on the instance reuses it.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class CepAppService : ICepAppService
    {
        MelbeTroContext _contexto;

        public CepAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        public Cep Incluir(int codigoCidade, string descricaoCep)
        {
            var cepRepositorio = new CepRepository(_contexto);
            // The raw text goes through the CEP value object before the entity is built, and
            // Salvar persists the insert before the entity is returned.
            var cep = new Cep(new CEP(descricaoCep), codigoCidade);
            cepRepositorio.Inserir(cep);
            cepRepositorio.Salvar();
            return cep;
        }

        public IQueryable<Cep> ListarCep(string cep)
        {
            var cepRepositorio = new CepRepository(_contexto);
            var _cep = TextoHelper.RetornaNumeros(cep);
            return cepRepositorio.Consultar(c => c.cep_cep.CodigoCep.ToLower().Contains(_cep.ToLower()));
        }
    }
}
