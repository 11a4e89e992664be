/*
 * Reads the ICMS tax settings that link a product to a pair of origin and destination states.
 * BuscaIcmsOrigemDestinoProduto returns the matching rows as JSON for any two states.
 * ValidaIcmsOrigemDestinoProduto runs the same query for a sale inside the store's own state and
 * checks that the code required by the company's tax regime is filled in. Both build the SQL text
 * by formatting values into it, and EscaparSql is applied to the state strings first.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class IcmsOrigemDestinoAppService
    {
        public string BuscaIcmsOrigemDestinoProduto(long codigoProduto, string ufOrigem, string ufDestino)
        {
            string sql = @"SELECT iod.icm_id,iod.iod_percicms,iod.iod_percicmsreducaobc,iod.cst_id,iod.cso_id
                           FROM IcmsUfProduto iup
                           JOIN IcmsOrigemDestino iod on(iup.icm_id == iod.icm_id)
                           WHERE iup.pro_id = {0}
                                and iod.iod_ufdestino like '{1}'
                                and iod.iod_uforigem  like '{2}'
                           ORDER by iod.icm_id asc";

            // Destination goes into placeholder {1} and origin into {2}, matching the order of the
            // WHERE clause. The product id is a long, so it is formatted as a plain number.
            sql = string.Format(sql, codigoProduto, EscaparSql(ufDestino), EscaparSql(ufOrigem));

            var repIcmsOrigemDestino = new RepositorioBase<IcmsOrigemDestinoPdvDTO>(new BancoDados());

            return JsonConvert.SerializeObject(repIcmsOrigemDestino.ComandoSql(sql).ToList());
        }

        public string ValidaIcmsOrigemDestinoProduto(long codigoProduto)
        {

            EmpresaAppService empresaService = new EmpresaAppService();
            Empresa empresa = empresaService.RetornaDadosEmpresa();

            LocalAppService locaisEmpresaService = new LocalAppService();
            LocaisEmpresa local = locaisEmpresaService.RetornaDadosLocal();

            // The result is a status and a message split by a pipe: "OK|" when nothing is missing,
            // otherwise "warning|" followed by the text to show.
            var erros = "OK|";

            string sql = @"SELECT iod.icm_id,iod.iod_percicms,iod.iod_percicmsreducaobc,iod.cst_id,iod.cso_id
                           FROM IcmsUfProduto iup
                           JOIN IcmsOrigemDestino iod on(iup.icm_id == iod.icm_id)
                           WHERE iup.pro_id = {0}
                                and iod.iod_ufdestino like '{1}'
                                and iod.iod_uforigem  like '{2}'
                           ORDER by iod.icm_id asc";

            // Origin and destination both take the location's state, so only the rule for sales
            // within that state is checked.
            sql = string.Format(sql, codigoProduto, EscaparSql(local.loc_uf), EscaparSql(local.loc_uf));

            var repIcmsOrigemDestino = new RepositorioBase<IcmsOrigemDestinoPdvDTO>(new BancoDados());

            var retornoProduto = repIcmsOrigemDestino.ComandoSql(sql).ToList().FirstOrDefault();

            // Simples Nacional companies need a CSOSN in cso_id, and every other regime needs a
            // CST in cst_id. Only the first row by icm_id is checked.
            if (empresa.emp_regimetributario == (int)EmpRegimeTributario.SimplesNacional)
            {

                if (retornoProduto == null || string.IsNullOrEmpty(retornoProduto.cso_id))
                {
                    erros = "warning| Não foi possível encontrar o CSOSN do Produto, verifique no cadastro de tributações!";
                }

            }
            else
            {

                if (retornoProduto == null || string.IsNullOrEmpty(retornoProduto.cst_id))
                {
                    erros = "warning| Não foi possível encontrar o CST do Produto, verifique no cadastro de tributações!";
                }

            }

            return erros;

        }

        /// <summary>
        /// Doubles each single quote so that a value such as O'X stays inside its quoted literal;
        /// null is passed through unchanged.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

    }
}
