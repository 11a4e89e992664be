/*
 * Creates, reads and updates prospect negotiation proposals through MongoDbRepository. Each method
 * builds its own repository instance, so the methods share no state. Incluir builds a proposal
 * from a dynamic payload with status 0. AlterarStatusProposta and StatusProposta then overwrite or
 * read that status by id.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Web.Script.Serialization;

namespace MelbeTro.Application
{
    public class PropostaNegociacaoProspectAppService : IPropostaNegociacaoProspectAppService
    {
        public void AlterarStatusProposta(Guid idPropostaNegociacaoProspect, StatusPropostaNegociacaoProspect status)
        {
            var repositorio = new MongoDbRepository<PropostaNegociacaoProspect>();
            var propostaEncontrada = repositorio.RetornarPorId(idPropostaNegociacaoProspect);

            // An unknown id is ignored silently: nothing is written and no exception is raised.
            if(propostaEncontrada != null)
            {
                // The enum is stored as its integer value, which is what StatusProposta later
                // returns.
                propostaEncontrada.status = (int)status;

                repositorio.Alterar(idPropostaNegociacaoProspect, propostaEncontrada);
            }
        }

        public PropostaNegociacaoProspect BuscarPorId(Guid idPropostaNegociacaoProspect)
        {
            var repositorio = new MongoDbRepository<PropostaNegociacaoProspect>();

            return repositorio.RetornarPorId(idPropostaNegociacaoProspect);
        }

        public PropostaNegociacaoProspect Incluir(dynamic dadosPropostaNegociacaoProspect)
        {
            try
            {
                var repositorio = new MongoDbRepository<PropostaNegociacaoProspect>();
                var novaProposta = new PropostaNegociacaoProspect();
                novaProposta.nome = (string)dadosPropostaNegociacaoProspect.nome;
                novaProposta.data = (string)dadosPropostaNegociacaoProspect.data;
                // Convert.ToString turns the value into text, and JavaScriptSerializer then
                // encodes that text as a JSON string literal, so a value abc is stored with
                // surrounding quotes as "abc".
                novaProposta.representante = new JavaScriptSerializer().Serialize(Convert.ToString(dadosPropostaNegociacaoProspect.representante));
                novaProposta.prospect = new JavaScriptSerializer().Serialize(Convert.ToString(dadosPropostaNegociacaoProspect.prospect));
                novaProposta.planos = new JavaScriptSerializer().Serialize(Convert.ToString(dadosPropostaNegociacaoProspect.planos));
                novaProposta.pacotesadicionais = new JavaScriptSerializer().Serialize(Convert.ToString(dadosPropostaNegociacaoProspect.pacotesadicionais));
                // A null discount in the payload casts to a null decimal? rather than failing.
                novaProposta.percentualdesconto = (decimal?)dadosPropostaNegociacaoProspect.percentualdesconto;
                novaProposta.status = 0;

                repositorio.Incluir(novaProposta);

                return novaProposta;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad cast of a payload field, is rethrown with this
                // message and the original exception kept as inner exception.
                throw new Exception("Nao foi possivel gravar esta proposta!", ex);                
            }
        }

        public int? StatusProposta(Guid idPropostaNegociacaoProspect)
        {
            var repositorio = new MongoDbRepository<PropostaNegociacaoProspect>();
            var propostaEncontrada = repositorio.RetornarPorId(idPropostaNegociacaoProspect);

            if(propostaEncontrada != null)
            {
                return propostaEncontrada.status;
            }

            // Returning null lets callers tell a missing proposal apart from every stored status,
            // including 0.
            return null;
        }
    }
}
