/*
 * Reads the store locations (LocaisEmpresa) and their settings from the local database, mostly for
 * the location the current PDV belongs to. Each method opens its own repository on a new
 * BancoDados and, where it needs the PDV, fetches it again through PdvAppService.RetornaDadosPdv,
 * so no state is kept between calls. Most methods return JSON strings instead of objects. Listar
 * builds a paged query, and TotalRegistrosLocaisPaginacao counts the rows for the same filter so
 * the caller gets one page plus the full total.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class LocalAppService
    {

        public LocaisEmpresa RetornaDadosLocal()
        {
            var repositorioEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            PdvAppService _pdvAppService = new PdvAppService();
            // The location is looked up by the loc_id of the current PDV, not by
            // Program.CodigoLocal as in the password methods below.
            return repositorioEmpresa.BuscarPorId(_pdvAppService.RetornaDadosPdv().loc_id);
        }

        public LocalConfigNFe RetornaDadosLocalConfigNFe()
        {
            var repositorio = new RepositorioBase<LocalConfigNFe>(new BancoDados());
            PdvAppService _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();
            // Returns the first NFe configuration whose loc_id equals the PDV's location.
            return repositorio.Buscar(c => c.loc_id == pdv.loc_id);
        }

        public string RetornaConfiguracaoNfeTipo2()
        {
            PdvAppService _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();
            var repositorioParametroEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var parametrosEmpresa = repositorioParametroEmpresa.Buscar(p => p.emp_id == Program.CodigoEmpresa);
            // preferirCnpj is true whenever the PDV has a ser_idnfe. nfe_tipo2 is true only when a
            // ParametrosEmpresa row exists for Program.CodigoEmpresa and its
            // par_preferenfetipo2cnpj flag is set.
            var result = new
            {
                preferirCnpj = pdv.ser_idnfe != null ? true : false,
                nfe_tipo2 = parametrosEmpresa != null && parametrosEmpresa.par_preferenfetipo2cnpj ? true : false
            };
            return JsonConvert.SerializeObject(result);
        }

        public string PossuiFiliais()
        {
            PdvAppService _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();

            var repositorioLocais = new RepositorioBase<LocaisEmpresa>(new BancoDados());

            string sql = " select * from LocaisEmpresa where loc_id <> " + pdv.loc_id;

            // Counts every location except the PDV's own, so the JSON is a bare number and "0"
            // means there are no other locations.
            var i = repositorioLocais.ComandoSql(sql).Count();

            return JsonConvert.SerializeObject(i);
        }

        public string RetornaLocalPDV()
        {
            PdvAppService _pdvAppService = new PdvAppService();
            var pdv = _pdvAppService.RetornaDadosPdv();

            var repositorioLocais = new RepositorioBase<LocaisEmpresa>(new BancoDados());

            string sql = " select * from LocaisEmpresa where loc_id = " + pdv.loc_id;

            // FirstOrDefault gives null when no row matches, which serializes as "null".
            var i = repositorioLocais.ComandoSql(sql).FirstOrDefault();

            return JsonConvert.SerializeObject(i);
        }

        public string Listar(int pagina, int nroRegistros, string ordem, string filtro = null)
        {

            var repositorioLocais = new RepositorioBase<LocaisEmpresa>(new BancoDados());

            string sql = " select * from LocaisEmpresa where 1=1";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled so the filter stays inside the SQL string literal.
                sql = sql + " and LocaisEmpresa.loc_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            string apenasNumeros = TextoHelper.RetornaLetrasNumeros(filtro);

            if (!string.IsNullOrEmpty(apenasNumeros))
            {
                // The OR is added without parentheses, so a row matches when its description
                // contains the filter or its loc_cnpj starts with apenasNumeros.
                sql += " OR LocaisEmpresa.loc_cnpj LIKE '" + apenasNumeros + "%' ";
            }

            // The offset is computed by SQL as (pagina - 1) * nroRegistros. For example, pagina 3
            // with nroRegistros 10 gives limit 10 offset 20, which is rows 21 to 30. Page 1 gives
            // offset 0.
            sql = sql + @" order by LocaisEmpresa.loc_descricao
                      limit " + nroRegistros.ToString() + @" offset(" + (pagina - 1).ToString() + " * " + nroRegistros.ToString() + ")";

            List<LocaisEmpresa> lista = repositorioLocais.ComandoSql(sql).ToList<LocaisEmpresa>();

            // total comes from a separate count with the same filter, so it covers every matching
            // row and not just this page.
            var retorno = new RetornoPaginacao<LocaisEmpresa>
            {
                dados = lista,
                total = TotalRegistrosLocaisPaginacao(filtro)
            };

            return JsonConvert.SerializeObject(retorno);
        }

        /// <summary>
        /// The WHERE clause here must stay identical to the one in Listar, or the page total will
        /// not match the listed rows.
        /// </summary>
        private int TotalRegistrosLocaisPaginacao(string filtro = null)
        {
            // Prepara sql para total de registros geral
            string sqlCount = " select count(*) as total from LocaisEmpresa  where 1=1";

            if (!string.IsNullOrEmpty(filtro))
            {
                sqlCount = sqlCount + " and LocaisEmpresa.loc_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            string apenasNumeros = TextoHelper.RetornaLetrasNumeros(filtro);
            if (!string.IsNullOrEmpty(apenasNumeros))
            {
                sqlCount += " OR LocaisEmpresa.loc_cnpj LIKE '" + apenasNumeros + "%' ";
            }

            var repositorioSqlCount = new RepositorioBase<TotalRegistrosDTO>(new BancoDados());
            // count(*) always returns exactly one row, so First() has a row to read.
            return repositorioSqlCount.ComandoSql(sqlCount).First().total;
        }




        /// <summary>
        /// True only when the location for Program.CodigoLocal exists and has a non-empty
        /// loc_senhagerencial.
        /// </summary>
        public bool PossuiSenhaGerencial()
        {
            var repositorioLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var local = repositorioLocal.BuscarPorId(Program.CodigoLocal);

            if (local != null && !string.IsNullOrEmpty(local.loc_senhagerencial))
            {
                return true;
            }
            return false;
        }


        public bool ValidarSenhaGerencial(string senhaGerencial)
        {
            var repositorioLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var local = repositorioLocal.BuscarPorId(Program.CodigoLocal);

            // The typed password is hashed with SHA-1 and compared to the stored hash. An empty
            // stored value makes every attempt fail.
            if (local != null && !string.IsNullOrEmpty(local.loc_senhagerencial) && CriptografiaHelper.Sha1(senhaGerencial) == local.loc_senhagerencial)
            {
                return true;
            }
            return false;
        }

    }
}
