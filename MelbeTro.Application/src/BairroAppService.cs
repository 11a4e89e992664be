/*
 * Creates neighborhoods and lists them by city, through a BairroRepository built on the one
 * context the service holds. Incluir inserts and commits at once. ListarBairro filters by city
 * through each neighborhood's LogradouroCidades links, and also by name when a name is given.
 */
using System;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public class BairroAppService : IBairroAppService
    {
        private MelbeTroContext _contexto;
        public BairroAppService(MelbeTroContext contexto = null) 
        {
            // A context passed in is shared with the caller; null gives this service its own.
            this._contexto = contexto ?? new MelbeTroContext();
        }

        public Bairro Incluir(string nomeBairro, bool bairroAtivo = true)
        {
            BairroRepository repositorio = new BairroRepository(_contexto);
            var novoBairro = new Bairro(nomeBairro, bairroAtivo);
            repositorio.Inserir(novoBairro);
            repositorio.Commit();
            return novoBairro;
        }

        public IQueryable<Bairro> ListarBairro(long codigoCidade, string nomeBairro = null)
        {
            BairroRepository repositorio = new BairroRepository(_contexto);
            if (String.IsNullOrEmpty(nomeBairro))
            {
                // A null or empty name returns every neighborhood with at least one link to the
                // city.
                return repositorio.Consultar(b => b.LogradouroCidades.Any(l => l.cid_id == codigoCidade));
            }
            else
            {
                // Both sides are uppercased, so the name is a case-insensitive substring match:
                // "centro" finds "CENTRO NORTE".
                return repositorio.Consultar(b => b.bai_nome.ToUpper().Contains(nomeBairro.ToUpper()) &&
                                              b.LogradouroCidades.Any(l => l.cid_id == codigoCidade));
            }
        }
    }
}
