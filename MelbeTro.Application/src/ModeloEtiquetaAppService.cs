/*
 * Provides per-company create, read, update, delete and listing of label models, plus their export
 * for synchronization. Each method builds its own ModeloEtiquetaRepository or RepositoryBase on a
 * new context, so no state is kept between calls. Editar and Excluir check that the stored model's
 * emp_id matches codigoEmpresa before changing it. Listar and TotalRegistros apply the same emp_id
 * and description filter, so the count matches the rows being paged.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class ModeloEtiquetaAppService : EntidadeDownloadAppService, IModeloEtiquetaAppService
    {
        #region Métodos Públicos
        /// <summary>
        /// Filters on both the id and emp_id, so a model belonging to another company is not
        /// matched.
        /// </summary>
        public ModeloEtiqueta Buscar(int codigoEmpresa, long idModeloEtiqueta)
        {
            ModeloEtiquetaRepository _modeloEtiquetaRepository = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext());
            return _modeloEtiquetaRepository.Buscar(m => m.met_id == idModeloEtiqueta && m.emp_id == codigoEmpresa);
        }
       
        #region DownloadDados
        /// <summary>
        /// Método que retorna úm dataset para download de dados
        /// </summary>
        /// <param name="dataSincro">Data da última sincronização.</param>
        /// <param name="pagina">Qual página os registros vão.</param>
        /// <param name="nroRegistros">Número de registros por página.</param>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            // Exports every model of the company in one batch, with total fixed at 1.
            retorno.dados = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext()).Consultar(e => e.emp_id == codigoEmpresa);
            retorno.total = 1;
            return retorno;
        }
        #endregion
        public ModeloEtiqueta Editar(int codigoEmpresa, Domain.DTO.API.ModeloEtiqueta modeloEtiqueta)
        {

            ModeloEtiquetaRepository _modeloEtiquetaRepository = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext());
            // met_id, met_colunas and met_quantidadecaracteresdescricaoproduto must have values,
            // because .Value on an empty nullable throws InvalidOperationException.
            ModeloEtiqueta modelo = _modeloEtiquetaRepository.BuscarPorId(modeloEtiqueta.met_id.Value);
            // null covers both a missing model and one belonging to another company, so callers
            // cannot tell the two cases apart.
            if (modelo == null || modelo.emp_id != codigoEmpresa)
                return null;
            // Only columns, command, description and the description character count are copied;
            // emp_id and the other stored fields are kept.
            modelo.SetMet_Colunas(modeloEtiqueta.met_colunas.Value);
            modelo.SetMet_Comando(modeloEtiqueta.met_comando);
            modelo.SetMet_Descricao(modeloEtiqueta.met_descricao);
            modelo.SetMet_QuantidadeCaracteresDescricaoProduto(modeloEtiqueta.met_quantidadecaracteresdescricaoproduto.Value);
            _modeloEtiquetaRepository.Editar(modelo);
            _modeloEtiquetaRepository.Commit();

            return modelo;
        }

        /// <summary>
        /// Returns false without deleting when the id does not exist or the model belongs to
        /// another company. Returns true after the delete is committed.
        /// </summary>
        public bool Excluir(int codigoEmpresa, long idModeloEtiqueta)
        {
            ModeloEtiquetaRepository _modeloEtiquetaRepository = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext());
            ModeloEtiqueta modeloEtiqueta = _modeloEtiquetaRepository.BuscarPorId(idModeloEtiqueta);
            if (modeloEtiqueta == null)
                return false;
            if (modeloEtiqueta.emp_id != codigoEmpresa)
                return false;
            _modeloEtiquetaRepository.Deletar(modeloEtiqueta);
            _modeloEtiquetaRepository.Commit();
            return true;
        }

        public ModeloEtiqueta Incluir(int codigoEmpresa, Domain.DTO.API.ModeloEtiqueta modeloEtiqueta)
        {
            ModeloEtiquetaRepository _modeloEtiquetaRepository = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext());
            // The new model takes its company from codigoEmpresa, not from the DTO. met_colunas
            // and met_quantidadecaracteresdescricaoproduto must be non-null for .Value to succeed.
            ModeloEtiqueta modelo = new ModeloEtiqueta(codigoEmpresa,
                                                        modeloEtiqueta.met_descricao,
                                                        modeloEtiqueta.met_comando,
                                                        modeloEtiqueta.met_colunas.Value,
                                                        modeloEtiqueta.met_quantidadecaracteresdescricaoproduto.Value,
                                                        null);
            _modeloEtiquetaRepository.Inserir(modelo);
            _modeloEtiquetaRepository.Commit();

            return modelo;
        }

        /// <summary>
        /// Builds the query step by step: the company filter first, then an optional description
        /// filter, then ordering and paging only when ordem is given.
        /// </summary>
        public IQueryable<ModeloEtiquetaDTO> Listar(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = default(int?), int? nroRegistros = default(int?))
        {
            RepositoryBase<ModeloEtiquetaDTO> repMovimentoVeicular = new RepositoryBase<ModeloEtiquetaDTO>(new Data.Context.MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            string query = "select met_id, emp_id, met_descricao, met_comando, met_colunas, met_quantidadecaracteresdescricaoproduto from ModeloEtiqueta where emp_id = {0} ";

            if (!String.IsNullOrEmpty(filtro))
            {
                // {1} is added only when the clause that uses it is appended, e.g. filtro "50x"
                // becomes "%50x%".
                parametros.Add("%" + filtro + "%");

                query += " and met_descricao ilike {1}";
            }

            if (!String.IsNullOrEmpty(ordem))
            {
                // ordem holds a direction sign followed by a column name. "-met_descricao" gives
                // ORDER BY met_descricao DESC and "+met_id" gives ASC; any first character other
                // than '+' means DESC. A name outside the list, checked in lower case, falls back
                // to met_id. A one-character ordem yields an empty name and also falls back.
                string coluna = ordem.Substring(1, ordem.Length - 1);
                string[] colunasPermitidas = { "met_id", "emp_id", "met_descricao", "met_comando", "met_colunas", "met_quantidadecaracteresdescricaoproduto" };
                if (!colunasPermitidas.Contains(coluna.ToLowerInvariant()))
                    coluna = "met_id";

                query += " ORDER BY " + coluna + " " + (ordem[0] == '+' ? "ASC" : "DESC");

                // pagina is 1-based: pagina 3 with 20 rows gives OFFSET 40 ROWS FETCH NEXT 20 ROWS
                // ONLY. Paging sits inside the ordem branch, so without ordem every matching row
                // is returned.
                if (pagina != null && nroRegistros != null)
                {
                    query += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }
          return repMovimentoVeicular.ComandoSql(query, parametros).AsQueryable();
        }

        public int TotalRegistros(int codigoEmpresa, string filtro = null)
        {
            RepositoryBase<NroRegistrosDTO> repMovimentoVeicular = new RepositoryBase<NroRegistrosDTO>(new Data.Context.MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            string query = "select count(met_id) as TotalRegistros from ModeloEtiqueta where emp_id = {0} ";

            if (!String.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");

                query += " and met_descricao ilike {1}";
            }
            // count yields exactly one row, so First reads the total even when no model matches,
            // giving 0.
            return repMovimentoVeicular.ComandoSql(query, parametros).First().TotalRegistros;
        }
        /// <summary>
        /// Looks the model up by id alone, without the emp_id check made by Buscar, Editar and
        /// Excluir.
        /// </summary>
        public ModeloEtiqueta VerModelo(long modeloEtiquetaId)
        {
            ModeloEtiquetaRepository _modeloEtiquetaRepository = new ModeloEtiquetaRepository(new Data.Context.MelbeTroContext());
            return _modeloEtiquetaRepository.BuscarPorId(modeloEtiquetaId);
        }

        #endregion

    }
}
