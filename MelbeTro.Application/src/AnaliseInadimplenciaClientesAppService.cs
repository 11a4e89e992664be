/*
 * Runs one of four database functions that return customer default-analysis rows as
 * AnaliseInadimplenciaClientesDTO. Each public method passes one fixed function name to
 * ListarDados. ListarDados normalises the comma-separated branch list, quotes the text arguments
 * and builds a raw select statement for RepositoryBase.ComandoSql.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class AnaliseInadimplenciaClientesAppService : IAnaliseInadimplenciaClientesAppService
    {
        private IQueryable<AnaliseInadimplenciaClientesDTO> ListarDados(int codigoEmpresa, string filiais, string dataBase, string storedProcedure)
        {
            RepositoryBase<AnaliseInadimplenciaClientesDTO> repository = new RepositoryBase<AnaliseInadimplenciaClientesDTO>(new MelbeTroContext());
            // filiais must not be null, because Split is called on it directly. The loop rejoins
            // the pieces with a comma and a space, so "1,2,3" becomes "1, 2, 3"; a single value is
            // used unchanged.
            string[] split = filiais.Split(',');
            string filial = string.Empty;
            if (split.Length > 0)
            {
                if (split.Length > 1)
                {
                    foreach (string fil in split)
                    {
                        filial += (string.IsNullOrEmpty(filial) ? "" : ", ") + fil;
                    }
                }
                else
                {
                    filial = split[0];
                }
            }


            // The company code goes in unquoted as a number and the two texts go inside single
            // quotes, giving for example select * from p_inadimplenciatodos( 5,'1, 2','x'). The
            // function name is concatenated as is.
            string sql = "select * from "+ storedProcedure + string.Format("( {0},'{1}','{2}')", codigoEmpresa, EscaparTexto(filial), EscaparTexto(dataBase));

            return repository.ComandoSql(sql);
        }

        /// <summary>
        /// Doubles every single quote so the text stays inside its quoted SQL literal, so O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return (valor ?? string.Empty).Replace("'", "''");
        }

        public IQueryable<AnaliseInadimplenciaClientesDTO> ListarCheques(int codigoEmpresa, string filiais, string dataBase)
        {
            return ListarDados(codigoEmpresa, filiais, dataBase, "p_inadimplenciacheque");
        }

        public IQueryable<AnaliseInadimplenciaClientesDTO> ListarCrediario(int codigoEmpresa, string filiais, string dataBase)
        {
            return ListarDados(codigoEmpresa, filiais, dataBase, "p_inadimplenciacrediario");
        }

        public IQueryable<AnaliseInadimplenciaClientesDTO> ListarCartoes(int codigoEmpresa, string filiais, string dataBase)
        {
            return ListarDados(codigoEmpresa, filiais, dataBase, "p_inadimplenciacartao");
        }

        public IQueryable<AnaliseInadimplenciaClientesDTO> ListarTodos(int codigoEmpresa, string filiais, string dataBase)
        {
            return ListarDados(codigoEmpresa, filiais, dataBase, "p_inadimplenciatodos");
        }
    }
}
