/*
 * Looks up current-account types in three ways: all of them, by a case-insensitive description
 * filter, or one by its key. Each call uses a new context.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class TipoContaCorrenteAppService : ITipoContaCorrenteAppService
    {
        public IQueryable<TipoContaCorrente> Listar(string filtro = null)
        {
            var tipoContaCorrenteRepositorio = new TipoContaCorrenteRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // Lowering both sides lets, for example, filtro "Pou" match "Poupança".
                return tipoContaCorrenteRepositorio.Consultar(c => c.tcc_descricao.ToLower().Contains(filtro.ToLower()));
            }
            return tipoContaCorrenteRepositorio.ListarTodos();
        }

        public TipoContaCorrente ListarPorCodigo(int codigoTipoContaCorrente)
        {
            var tipoContaCorrenteRepositorio = new TipoContaCorrenteRepository(new MelbeTroContext());
            // Returns whatever BuscarPorId yields for the key, with no company or location scope
            // applied.
            return tipoContaCorrenteRepositorio.BuscarPorId(codigoTipoContaCorrente);
        }
    }
}
