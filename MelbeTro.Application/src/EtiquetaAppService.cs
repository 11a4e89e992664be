/*
 * Stores pending print data per location, one document per loc_id, in a repository that each
 * method creates for itself, so no state is shared between calls. Saving appends to the location's
 * document, creating it first if absent; listing reads it and deleting removes it.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class EtiquetaAppService : IEtiquetaAppService
    {
        public DadosTemporariosEtiqueta SalvarDadosTemporarios(long codigoLocal, List<DadosImpressao> dadosImpressao)
        {
            MongoDbRepository<DadosTemporariosEtiqueta> etiquetaRepositorio = new MongoDbRepository<DadosTemporariosEtiqueta>();

            // Loads every document and filters in memory; the first match wins if several share
            // the location, and null results when none do.
            DadosTemporariosEtiqueta dadosTemporarios = etiquetaRepositorio.RetornarTodos().Where(c => c.loc_id == codigoLocal).DefaultIfEmpty(null).FirstOrDefault();

            if (dadosTemporarios != null)
            {
                foreach (var dadoImpressao in dadosImpressao)
                {
                    dadosTemporarios.dados.Add(dadoImpressao);

                    // The whole document is rewritten after each appended item; an empty input
                    // list means no write at all.
                    etiquetaRepositorio.Alterar(dadosTemporarios.Id, dadosTemporarios);
                }
            }
            else
            {
                dadosTemporarios = new DadosTemporariosEtiqueta();
                dadosTemporarios.loc_id = codigoLocal;

                dadosTemporarios.dados = new List<DadosImpressao>();

                // Inserted with an empty list before the items are added, so the later Alterar
                // calls target this stored document's Id.
                etiquetaRepositorio.Incluir(dadosTemporarios);

                foreach (var dadoImpressao in dadosImpressao)
                {
                    dadosTemporarios.dados.Add(dadoImpressao);

                    etiquetaRepositorio.Alterar(dadosTemporarios.Id, dadosTemporarios);
                }
            }

            return dadosTemporarios;
        }

        public DadosTemporariosEtiqueta ListarDadosTemporarios(long codigoLocal)
        {
            return new MongoDbRepository<DadosTemporariosEtiqueta>().RetornarTodos().Where(c => c.loc_id == codigoLocal).DefaultIfEmpty(null).FirstOrDefault();
        }

        public bool ExcluirDadosTemporarios(long codigoLocal)
        {
            MongoDbRepository<DadosTemporariosEtiqueta> etiquetaRepositorio = new MongoDbRepository<DadosTemporariosEtiqueta>();

            // Filters through BuscarPor instead of loading all documents.
            DadosTemporariosEtiqueta dadosTemporarios = etiquetaRepositorio.BuscarPor(c => c.loc_id == codigoLocal).DefaultIfEmpty(null).FirstOrDefault();

            if (dadosTemporarios != null)
            {
                etiquetaRepositorio.Excluir(dadosTemporarios);
            }

            // True is returned whether or not a document existed.
            return true;
        }
    }
}
