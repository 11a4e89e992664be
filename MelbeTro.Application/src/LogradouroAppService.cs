/*
 * Creates street-name records and searches them by text, optionally limited to one city. Both
 * methods use the context given to the constructor, or a new one, so queries returned from
 * ListarLogradouro stay tied to that context.
 */
using System;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class LogradouroAppService:ILogradouroAppService
    {
        private MelbeTroContext _contexto;
        public LogradouroAppService(MelbeTroContext contexto = null)
        {
            // A caller can pass its own context so these repositories share it with other work;
            // otherwise the service creates one for its lifetime.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public Logradouro Incluir(string descricaoLogradouro)
        {
            LogradouroRepository logradouroRepository = new LogradouroRepository(_contexto);
            Logradouro logradouro = new Logradouro(descricaoLogradouro);

            logradouroRepository.Inserir(logradouro);
            logradouroRepository.Commit();

            return logradouro;
        }

        public IQueryable<Logradouro> ListarLogradouro(long? codigoCidade, string descricaoLogradouro)
        {
            LogradouroRepository logradouroRepository = new LogradouroRepository(_contexto);

            // A null long? prints as an empty string, so this branch runs only when no city is
            // given.
            if (string.IsNullOrEmpty(codigoCidade.ToString()))
            {
                // Matching is case-insensitive by upper-casing both sides, and finds the text
                // anywhere in the name.
                IQueryable<Logradouro> logradouros = logradouroRepository.Consultar(l => l.log_logradouro.ToUpper().Contains(descricaoLogradouro.ToUpper()));
                if (logradouros == null)
                    return null;

                return logradouros;
            }

            // With a city, a street must also be linked to that city through at least one
            // LogradouroCidade row.
            return logradouroRepository.Consultar(l => l.log_logradouro.ToUpper().Contains(descricaoLogradouro.ToUpper())
            && l.LogradouroCidades.Any(c => c.cid_id == codigoCidade));
        }
    }
}
