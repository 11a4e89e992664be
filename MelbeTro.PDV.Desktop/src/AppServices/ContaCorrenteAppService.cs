/*
 * Lists checking accounts from the local database as JSON and asks the remote API for the PDV
 * account's balance. The transfer listing and its private count both read the PDV record through
 * PdvAppService. They use it to exclude the PDV's own account and, when no location is passed, to
 * limit results to the PDV's location. The two queries share the same where clause, so the page
 * and the total agree.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Linq;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ContaCorrenteAppService
    {
        public string ListarContaCorrente()
        {
            RepositorioBase<ContaCorrente> repositorioContaCorrente = new RepositorioBase<ContaCorrente>(new BancoDados());
            // Returns every row, with no condition on active flag or location and no ordering.
            string sqlExecutado = " select * from contacorrente";

            return JsonConvert.SerializeObject(repositorioContaCorrente.ComandoSql(sqlExecutado).ToList());
        }

        public string ListarContaCorrenteTransferencia(int pagina,
                                                        int nroRegistros,
                                                        string ordem,
                                                        int? loc_id = null,
                                                        string filtro = null)
        {
            RepositorioBase<ContaCorrente> repositorioContaCorrente = new RepositorioBase<ContaCorrente>(new BancoDados());
            PdvAppService pdvAppService = new PdvAppService();
            Data.Local.Entidades.Pdv pdv = pdvAppService.RetornaDadosPdv();
            // A null loc_id falls back to the PDV's location. The resolved value is also passed to
            // the count, so both queries use the same location.
            if (loc_id == null)
            {
                loc_id = (int)pdv.loc_id;
            }
            string sqlExecutado = " select * from ContaCorrente where ContaCorrente.ctc_ativo = 1 and ContaCorrente.ctc_id != " + pdv.ctc_id +
                                  " and ContaCorrente.loc_id = " + loc_id;
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado += " and ContaCorrente.ctc_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }
            // Paging works as elsewhere, starting at 1. For example, pagina 2 with nroRegistros 15
            // gives limit 15 offset(1 * 15), which is rows 16 to 30.
            sqlExecutado = sqlExecutado + @" order by ContaCorrente.ctc_descricao
                      limit " + nroRegistros.ToString() + " offset(" + (pagina - 1).ToString() + " * " + nroRegistros.ToString() + ")";

            var result = repositorioContaCorrente.ComandoSql(sqlExecutado).ToList();

            RetornoPaginacao<ContaCorrente> resultado = new RetornoPaginacao<ContaCorrente>()
            {
                dados = result,
                total = TotalRegistrosContaCorrentePaginacao(pdv.ctc_id, filtro, loc_id)
            };

            return JsonConvert.SerializeObject(resultado);
        }

        private int TotalRegistrosContaCorrentePaginacao(long idContaCorrente, string filtro = null, long? codigoLocal = null)
        {
            string sqlExecutado = " select count(ContaCorrente.ctc_id) as total from ContaCorrente where ContaCorrente.ctc_ativo = 1 and ContaCorrente.ctc_id != " + idContaCorrente +
                                  " and ContaCorrente.loc_id = " + codigoLocal;
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado += " and ContaCorrente.ctc_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            RepositorioBase<TotalRegistrosDTO> repositorioContaCorrente = new RepositorioBase<TotalRegistrosDTO>(new BancoDados());
            return repositorioContaCorrente.ComandoSql(sqlExecutado).First().total;
        }

        public string ConsultarSaldoAPI()
        {
            Desktop.AppServices.PdvAppService pdvService = new Desktop.AppServices.PdvAppService();
            Data.Local.Entidades.Pdv pdv = pdvService.RetornaDadosPdv();
            try
            {
                Util.Http http = new Util.Http();
                // The endpoint path is appended directly after Program.ApiMelbeTro with no
                // separator, so that value must end with a slash. The PDV's account id is sent as
                // the contaCorrente query value.
                var url = String.Format("{0}ContaCorrente/RetornaSaldoPdv?contaCorrente={1}", Program.ApiMelbeTro, pdv.ctc_id);
                var resultado = http.Get(url, true);
                // Only a 200 response returns the body text, and any other status or exception
                // from the HTTP call yields null. RetornaDadosPdv runs before the try, so its
                // failures are not turned into null.
                if (resultado.Item1 == HttpStatusCode.OK)
                {
                    return resultado.Item2;
                }
                return null;

            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
