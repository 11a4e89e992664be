/*
 * Handles a company's product brands: paged listing, creation, editing, deletion, text search and
 * the feed used by PDV synchronisation. Most methods query through MarcaRepository with LINQ,
 * while BuscarMarca, ListarAtivos and TotalRegistros build PostgreSQL text with ilike and
 * positional placeholders. ListarAtivos and TotalRegistros apply the same active-brand and name
 * filters, so the total matches the list they page through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class MarcaAppService:EntidadeDownloadAppService, IMarcaAppService
    {
        /// <summary>
        /// Lista todas as marca de forma paginada
        /// </summary>
        /// <param name="codigoEmpresa">Código da empresa</param>
        /// <param name="filtro">Filtro</param>
        /// <param name="pagina">Número da página</param>
        /// <param name="nroRegistros">Nro de registros que serão exibidos por página</param>
        /// <param name="ordem">Coluna da ordenação</param>
        /// <returns></returns>
        public RetornoHttp<Marca> ListarTodas(int codigoEmpresa, string filtro = null, int pagina = 1, int nroRegistros = 10, string ordem = null)
        {
            MarcaRepository marcaRepository = new MarcaRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // Digits are pulled from the filter so a brand can be found by its number as well
                // as by part of its name; for "Marca 12" the id tested is 12.
                long idMarcaFiltro = Convert.ToInt32(TextoHelper.RetornaNumeros(filtro));
                return marcaRepository.ConsultarPaginacao(m => m.emp_id == codigoEmpresa && (m.mar_nome.ToLower().Contains(filtro.ToLower()) || m.mar_id == idMarcaFiltro)
                                        , pagina, nroRegistros, ordem);
            }
            else
            {
                return marcaRepository.ConsultarPaginacao(m => m.emp_id == codigoEmpresa, pagina, nroRegistros, ordem);
            }

        }

        public Marca Incluir(int codigoEmpresa, string nomeMarca, bool marcaAtiva)
        {
            // Creation runs inside a unit of work: the repository saves to the shared context and
            // the unit of work commits; any exception rolls back and is rethrown.
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    MarcaRepository marcaRepository = new MarcaRepository(unitOfWork.contexto);
                    Marca marca = new Marca(codigoEmpresa, nomeMarca, marcaAtiva);
                    // Salva a marca no repositorio
                    marcaRepository.Inserir(marca);
                    marcaRepository.Salvar();
                    // salva no banco de dados
                    unitOfWork.Commit();
                    // retorna a marca
                    return marca;
                }
                catch (Exception erro)
                {
                    unitOfWork.Rollback();
                    throw erro;
                }

            }
        }

        public Marca Editar(long codigoMarca, int codigoEmpresa, string nomeMarca, bool marcaAtiva)
        {
            MarcaRepository marcaRepository = new MarcaRepository(new MelbeTroContext());
            Marca marca = marcaRepository.BuscarPorId(codigoMarca);


            // The company is reassigned as well as the name and active flag, so an edit can move a
            // brand to another company.
            marca.SetEmp_Id(codigoEmpresa);
            marca.SetMar_Nome(nomeMarca);
            marca.SetMar_Ativo(marcaAtiva);
            marcaRepository.Editar(marca);
            marcaRepository.Commit();

            return marca;

        }

        public bool Excluir(long codigoMarca)
        {
            MarcaRepository marcaRepository = new MarcaRepository(new MelbeTroContext());
            Marca marca = marcaRepository.BuscarPorId(codigoMarca);

            // Deletes the row found by id and returns true once the commit returns; a failure
            // surfaces as an exception, not as false.
            marcaRepository.Deletar(marca);
            marcaRepository.Commit();
            return true;
        }

        public IEnumerable<Marca> BuscarMarca(string nomeMarca)
        {
            RepositoryBase<Marca> marcaRepository = new RepositoryBase<Marca>(new MelbeTroContext());

            var argumentos = new List<object>();
            // The % wrappers make ilike match the name anywhere and without regard to case; the
            // value goes in as the {0} argument, not joined into the text.
            argumentos.Add("%" + nomeMarca + "%");

            string sqlComand = " SELECT * from Marca " +
                              "WHERE mar_nome ilike {0}";

            return marcaRepository.ComandoSql(sqlComand, argumentos);
        }

        public IQueryable<Marca> ListarAtivos(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<Marca> marcaRepository = new RepositoryBase<Marca>(new MelbeTroContext());

            var argumentos = new List<object>();
            argumentos.Add(codigoEmpresa);

            string sqlComand = " SELECT * from Marca WHERE emp_id = {0} and mar_ativa = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                argumentos.Add("%" + filtro + "%");
                sqlComand = sqlComand + " and mar_nome ilike {1} ";
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character of ordem gives the direction and the rest the column:
                // "+mar_nome" becomes ORDER BY mar_nome ASC, and "-mar_id" becomes DESC, as does
                // any first character other than '+'.
                string colunaOrdem = ordem.Substring(1, ordem.Length - 1);
                // The column name is joined directly into the SQL, so anything with characters
                // outside letters, digits, underscore and dot falls back to mar_id.
                if (!Regex.IsMatch(colunaOrdem, "^[A-Za-z0-9_.]+$"))
                    colunaOrdem = "mar_id";

                sqlComand = sqlComand + " ORDER BY " + colunaOrdem + " " + ((ordem[0] == '+') ? "ASC" : "DESC");

                // Paging applies only together with an explicit order and both values: pagina 3
                // with nroRegistros 10 gives OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY.
                if (pagina.HasValue && nroRegistros.HasValue)
                    sqlComand = sqlComand + " OFFSET " + (pagina - 1) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
            }
            else
            {
                sqlComand+=  " order by marca.mar_id";
            }

            return marcaRepository.ComandoSql(sqlComand, argumentos);
        }

        public int TotalRegistros(int codigoEmpresa, string filtro = null)
        {
            var argumentos = new List<object>();
            argumentos.Add(codigoEmpresa);
            RepositoryBase<Domain.DTO.NroRegistrosDTO> repositoryTotalRegistrosDTO = new RepositoryBase<Domain.DTO.NroRegistrosDTO>(new MelbeTroContext());
            string sqlComand = " SELECT count(mar_id) as TotalRegistros from Marca WHERE emp_id = {0} and mar_ativa = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                argumentos.Add("%" + filtro + "%");
                sqlComand = sqlComand + " and mar_nome ilike {1} ";
            }

            // The count comes back as a single NroRegistrosDTO row whose TotalRegistros column is
            // named by the alias in the query.
            return repositoryTotalRegistrosDTO.ComandoSql(sqlComand, argumentos).First().TotalRegistros;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retornoSincroDTO = new RetornoSincroDTO();

            MarcaRepository marcaRepository = new MarcaRepository(new MelbeTroContext());
            // Without a sync date every active brand of the company is sent; with one, only those
            // whose data_sincro is later than that date.
            if (!dataSincro.HasValue)
                retornoSincroDTO.dados = marcaRepository.Consultar(f => f.emp_id == codigoEmpresa && f.mar_ativa == true);
            else
                retornoSincroDTO.dados = marcaRepository.Consultar(f => f.emp_id == codigoEmpresa && f.mar_ativa == true && f.data_sincro > dataSincro);

            // The total is fixed at 1, and pagina and nroRegistros are not used.
            retornoSincroDTO.total = 1;

            return retornoSincroDTO;
        }
    }
}
