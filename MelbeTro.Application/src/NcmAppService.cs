/*
 * Handles NCM records for one company: listing and counting them for paged screens, creating,
 * editing and deleting them, and exporting them for PDV sync. Listar and TotalRegistros build the
 * same company filter and text filter, so a page and its total count agree. Incluir, Editar and
 * Excluir go through NcmRepository and keep the MvaOrigemDestino rows of each NCM in step through
 * MvaOrigemDestinoAppService. Each public method opens its own MelbeTroContext.
 */
using MelbeTro.Data.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Domain;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class NcmAppService : EntidadeDownloadAppService, INcmAppService
    {

        private MelbeTroContext _contexto;

        /// <summary>
        /// When no context is passed, a new MelbeTroContext is created for the field.
        /// </summary>
        public NcmAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        public IQueryable<MelbeTro.Domain.DTO.NcmDTO> Listar(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<MelbeTro.Domain.DTO.NcmDTO> repository = new RepositoryBase<MelbeTro.Domain.DTO.NcmDTO>(new MelbeTroContext());

            List<Object> sqlParametros = new List<object>();

            sqlParametros.Add(codigoEmpresa);

            // Placeholder {0} is always the company code, and {1} and {2} follow only when a
            // filter is present, matching the order in which values enter sqlParametros.
            string sql = "select * from ncm where ncm.emp_id = {0} ";

            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} is a prefix pattern on the code built from TextoHelper.RetornaNumeros. When
                // that helper returns nothing, the parameter is an empty string, and the
                // description clause in {2} carries the match.
                sqlParametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                sqlParametros.Add("%" + filtro + "%");
                sql += " and (ncm.ncm_codigo ilike {1} or ncm.ncm_descricao ilike {2})";
            }

            // ordem is a direction sign followed by a column name, as in "+ncm_codigo". The rest
            // must be letters, digits, underscores or dots, or no ORDER BY is added. A lone sign
            // leaves an empty name that fails the pattern.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), "^[A-Za-z0-9_\\.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '+' ? "ASC" : "DESC");

                // Paging is applied only inside a valid ordering and only when both pagina and
                // nroRegistros are given. pagina is 1-based: page 3 with 20 rows gives OFFSET 40
                // ROWS FETCH NEXT 20 ROWS ONLY.
                if (pagina.HasValue && nroRegistros.HasValue)
                {
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            IQueryable<MelbeTro.Domain.DTO.NcmDTO> ncmDTO = repository.ComandoSql(sql, sqlParametros).AsQueryable();

            return (ncmDTO);

        }

        public int TotalRegistros(int codigoEmpresa, string filtro = null)
        {
            RepositoryBase<NroRegistrosDTO> repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<Object> sqlParametros = new List<object>();

            sqlParametros.Add(codigoEmpresa);

            // Uses the same WHERE clause as Listar, without ordering or paging, so the count
            // covers all pages.
            string sql = "select count(ncm.ncm_codigo) as TotalRegistros from ncm where ncm.emp_id = {0} ";

            if (!string.IsNullOrEmpty(filtro))
            {
                sqlParametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                sqlParametros.Add("%" + filtro + "%");
                sql += " and (ncm.ncm_codigo ilike {1} or ncm.ncm_descricao ilike {2})";
            }

            return repository.ComandoSql(sql, sqlParametros).First().TotalRegistros;

        }

        public MelbeTro.Domain.Entities.Ncm Editar(MelbeTro.Domain.DTO.API.Ncm ncmObject)
        {
            MelbeTro.Data.Repositories.NcmRepository ncmRepository = new MelbeTro.Data.Repositories.NcmRepository(new MelbeTroContext());
            
            // The NCM value object is built from the incoming code before the entity is loaded.
            MelbeTro.Domain.ValueObjects.NCM NCM = new MelbeTro.Domain.ValueObjects.NCM(ncmObject.ncm_codigo);
            Ncm itemEditar = ncmRepository.BuscarPorId(ncmObject.ncm_id);

            itemEditar.SetNcm_codigo(NCM);
            itemEditar.SetNcm_extipi(ncmObject.ncm_extipi);
            itemEditar.SetNcm_descricao(ncmObject.ncm_descricao);
            itemEditar.SetNcm_percentual(ncmObject.ncm_percentual);
            itemEditar.SetCip_entrada(ncmObject.cip_entrada.cip_id);
            itemEditar.SetCip_saida(ncmObject.cip_saida.cip_id);

            ncmRepository.Editar(itemEditar);
            ncmRepository.Commit();

            // MVA rows are replaced, not merged: all existing rows for this NCM are removed, then
            // each row in listaMvaOrigemDestino is inserted again under this ncm_id.
            MvaOrigemDestinoAppService mvaOrigemDestinoAppService = new MvaOrigemDestinoAppService();

            mvaOrigemDestinoAppService.ExcluirPorNcm(itemEditar.ncm_id);

            foreach (MelbeTro.Domain.DTO.API.MvaOrigemDestino mvaOrigemDestino in ncmObject.listaMvaOrigemDestino)
            {
                mvaOrigemDestino.ncm_id = itemEditar.ncm_id;

                mvaOrigemDestinoAppService.Incluir(mvaOrigemDestino);
            }

            return itemEditar;
        }

        public bool Excluir(long codigoNcm)
        {
            NcmRepository ncmRepository = new NcmRepository(new MelbeTroContext());

            Ncm ncm = ncmRepository.BuscarPorId(codigoNcm);

            // The NCM is marked for deletion, its MVA rows are removed through the other service,
            // and only then is this repository committed.
            ncmRepository.Deletar(ncm);

            MvaOrigemDestinoAppService mvaOrigemDestinoAppService = new MvaOrigemDestinoAppService();

            mvaOrigemDestinoAppService.ExcluirPorNcm(ncm.ncm_id);

            ncmRepository.Commit();

            // Returns true whenever no exception is thrown.
            return true;
        }

        public MelbeTro.Domain.Entities.Ncm Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Ncm ncmObject)
        {
            MelbeTro.Data.Repositories.NcmRepository ncmRepository = new MelbeTro.Data.Repositories.NcmRepository(new MelbeTroContext());

            MelbeTro.Domain.ValueObjects.NCM ncmCodigo = new MelbeTro.Domain.ValueObjects.NCM(ncmObject.ncm_codigo);

            Ncm ncm = new Ncm(codigoEmpresa, ncmCodigo, ncmObject.ncm_extipi, ncmObject.ncm_descricao, ncmObject.ncm_percentual, ncmObject.cip_entrada.cip_id, ncmObject.cip_saida.cip_id, true);

            ncmRepository.Inserir(ncm);
            // Commit comes before the loop, which reads ncm.ncm_id to link each MVA row to the new
            // NCM.
            ncmRepository.Commit();

            MvaOrigemDestinoAppService mvaOrigemDestinoAppService = new MvaOrigemDestinoAppService();

            foreach (MelbeTro.Domain.DTO.API.MvaOrigemDestino mvaOrigemDestino in ncmObject.listaMvaOrigemDestino)
            {
                mvaOrigemDestino.ncm_id = ncm.ncm_id;

                mvaOrigemDestinoAppService.Incluir(mvaOrigemDestino);
            }

            return ncm;
        }

        #region IDownload

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.NcmDTO> repository = new RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.NcmDTO>(new MelbeTroContext());

            List<Object> sqlParametros = new List<object>();

            sqlParametros.Add(codigoEmpresa);

            // The inner join with produto limits the export to NCMs used by at least one product.
            // distinct folds the duplicate rows produced when several products share an NCM.
            string sql = "select distinct " +
                             " Ncm.ncm_id," +
                             " Ncm.cip_entrada," +
                             " Ncm.cip_saida," +
                             " Ncm.ncm_codigo," +
                             " Ncm.ncm_extipi," +
                             " Ncm.ncm_descricao," +
                             " Ncm.ncm_percentual " +
                         " FROM Ncm inner join produto p on(Ncm.ncm_id = p.ncm_id) " +
                         "WHERE Ncm.emp_id = {0}";

            // With a sync date, only NCMs whose data_sincro is strictly later are sent. Without
            // one, every used NCM of the company is sent.
            if (dataSincro != null)
            {
                sqlParametros.Add(dataSincro);
                sql += " AND Ncm.data_sincro > {1}";
            }

            // Rows are paged by ComandoSqlPaginacao in ncm_id order, and the total is passed back
            // with each page.
            var retorno = repository.ComandoSqlPaginacao(sql, sqlParametros, pagina, nroRegistros, "+ncm_id");

            return new RetornoSincroDTO { dados = retorno.dados, total = retorno.total };
        }

        #endregion
    }
}
