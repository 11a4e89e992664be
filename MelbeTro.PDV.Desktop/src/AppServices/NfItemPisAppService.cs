/*
 * Records PIS tax data for one invoice item in the local database. Both methods build an NfItemPis
 * from a dynamic payload plus the item's code. They insert it through a RepositorioBase opened on
 * a new BancoDados per call, and return true whenever the insert does not throw.
 */
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NfItemPisAppService
    {
        public bool Incluir(dynamic dadosItemPis, int codigoItem)
        {
            var repos = new RepositorioBase<NfItemPis>(new Data.Local.BancoDados());

            // The casts need the payload to expose these members with values convertible to string
            // and nullable decimal.
            var nfItemPis = new NfItemPis(codigoItem,
                                            (string)dadosItemPis.nps_cstpis,
                                            (decimal?)dadosItemPis.nps_valorbcpis,
                                            (decimal?)dadosItemPis.nps_percpis,
                                            (decimal?)dadosItemPis.nps_valorpis);

            repos.Incluir(nfItemPis);

            return true;
        }


        public bool IncluirDevolucao(dynamic dadosItemPis, int codigoItem)
        {
            var repos = new RepositorioBase<NfItemPis>(new Data.Local.BancoDados());
            
            decimal? nps_valorbcpis = null;
            // Each optional amount is read only when its key exists, and a zero or negative value
            // is stored as null: 0 gives null, while 1.65 stays 1.65.
            if (dadosItemPis.ContainsKey("nps_valorbcpis"))
            {
                var valor = Convert.ToDecimal(dadosItemPis["nps_valorbcpis"]);
                nps_valorbcpis = valor > 0 ? valor : (decimal?)null;
            }

            decimal? nps_percpis = null;
            if (dadosItemPis.ContainsKey("nps_percpis"))
            {
                var valor = Convert.ToDecimal(dadosItemPis["nps_percpis"]);
                nps_percpis = valor > 0 ? valor : (decimal?)null;
            }

            decimal? nps_valorpis = null;
            if (dadosItemPis.ContainsKey("nps_valorpis"))
            {
                var valor = Convert.ToDecimal(dadosItemPis["nps_valorpis"]);
                nps_valorpis = valor > 0 ? valor : (decimal?)null;
            }

            // The CST is passed through Convert.ToString, and the two trailing nulls select the
            // seven-parameter constructor overload.
            var nfItemPis = new NfItemPis(codigoItem,
                                         Convert.ToString(dadosItemPis["nps_cstpis"]),
                                         nps_valorbcpis,
                                         nps_percpis,
                                         nps_valorpis,
                                         null,
                                         null);

            repos.Incluir(nfItemPis);

            return true;
        }
    
    }
}
