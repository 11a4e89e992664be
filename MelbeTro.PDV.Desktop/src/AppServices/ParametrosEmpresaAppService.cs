/*
 * Reads company parameters. It returns the first ParametrosEmpresa record as an entity. It also
 * returns, as JSON, the ContaGerencial rows referenced by the par_contagerencialsangriapdv and
 * par_contagerencialsuprimentopdv columns.
 */
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ParametrosEmpresaAppService
    {
        private RepositorioBase<ParametrosEmpresa> _repositorioParametrosEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());

        public ParametrosEmpresa RetornaDadosParametrosEmpresa()
        {
            // DefaultIfEmpty then FirstOrDefault yields null when the table is empty, otherwise
            // the first record listed.
            return _repositorioParametrosEmpresa.ListarTodos().DefaultIfEmpty().FirstOrDefault(); ;
        }

        public string RetornaContaGerencialSangriaPadrao()
        {
            var repositorioContaGerencial = new RepositorioBase<ContaGerencial>(new BancoDados());
            // Starting from ParametrosEmpresa with a LEFT JOIN gives one row per parameter row,
            // even when the configured id matches no account. In that case every ContaGerencial
            // column is null. The result is serialized as a collection, so callers receive an
            // array.
            var sql = @" select ContaGerencial.*
                            from ParametrosEmpresa
                            left join ContaGerencial ON (ParametrosEmpresa.par_contagerencialsangriapdv = ContaGerencial.ctg_id)";
            var contaGerencial = repositorioContaGerencial.ComandoSql(sql);
            return JsonConvert.SerializeObject(contaGerencial);
        }

        public string RetornaContaGerencialSuprimentoPadrao()
        {
            var repositorioContaGerencial = new RepositorioBase<ContaGerencial>(new BancoDados());
            // Same query shape as the sangria lookup, but keyed on
            // par_contagerencialsuprimentopdv.
            var sql = @" select ContaGerencial.*
                            from ParametrosEmpresa
                            left join ContaGerencial ON (ParametrosEmpresa.par_contagerencialsuprimentopdv = ContaGerencial.ctg_id)";
            var contaGerencial = repositorioContaGerencial.ComandoSql(sql);
            return JsonConvert.SerializeObject(contaGerencial);
        }
    }
}
