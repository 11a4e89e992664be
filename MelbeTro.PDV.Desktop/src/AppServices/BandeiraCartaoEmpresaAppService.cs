/*
 * Keeps company card brand and acquirer records in the local database, returning them as JSON
 * strings or DTO lists and creating new ones. Incluir reads the current PDV data and resolves a
 * BandeiraCartao from the first word of the acquirer name. It takes the next bce_id from the table
 * maximum, saves the record locally and then hands it to EnviarApi. EnviarApi queues the record as
 * a pending POST sync entry and asks the sync service to send that entry at once.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class BandeiraCartaoEmpresaAppService
    {

        /// <summary>
        /// Shared by ListarTodas, RetornaDadosBandeiraCartaoEmpresa and Incluir; queries that join
        /// BandeiraCartao columns build their own DTO repository instead.
        /// </summary>
        private RepositorioBase<BandeiraCartaoEmpresa> _repositorio = new RepositorioBase<BandeiraCartaoEmpresa>(new BancoDados());

        public string ListarTodas()
        {
            // Returns every row, inactive ones included; ListarAtivos is the filtered variant.
            return JsonConvert.SerializeObject(_repositorio.ListarTodos().ToList());
        }
        public string ListarAtivos()
        {
            // Typed on the DTO because the result mixes columns from BandeiraCartaoEmpresa and
            // BandeiraCartao.
            var respositorio = new RepositorioBase<BandeiraCartaoEmpresaDTO>(new BancoDados());
            string sql = @" select BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.ctc_id,
                            BandeiraCartaoEmpresa.bnd_id, BandeiraCartao.bnd_nome, BandeiraCartao.bnd_logo, BandeiraCartao.bnd_tbandnfe,
                            BandeiraCartaoEmpresa.bce_cnpjcredenciadora, BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito,
                            BandeiraCartaoEmpresa.bce_taxapadraodebito, BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo
                            from BandeiraCartaoEmpresa
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.bce_ativo = 1";
            return JsonConvert.SerializeObject(respositorio.ComandoSql(sql).ToList());
        }

        public string RetornaDadosBandeiraCartaoEmpresa(long codigoBandeiraCartaoEmpresa)
        {
            // JsonConvert writes a null lookup result as the text null.
            return JsonConvert.SerializeObject(_repositorio.BuscarPorId(codigoBandeiraCartaoEmpresa));
        }

        public List<BandeiraCartaoEmpresaDTO> Listar(string nomebandeira)
        {
            // Only the first space-separated word is kept, so "VISA CREDITO" becomes "VISA"; a
            // null argument throws here on ToString.
            nomebandeira = TextoHelper.ConverterStringParaArray(nomebandeira.ToString(), ' ')[0];

            var repositorioBandeiraCartaoEmpresa = new RepositorioBase<BandeiraCartaoEmpresaDTO>(new BancoDados());
            string sql = @" select BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.ctc_id,
                            BandeiraCartaoEmpresa.bnd_id, BandeiraCartao.bnd_nome, BandeiraCartao.bnd_logo, BandeiraCartao.bnd_tbandnfe,
                            BandeiraCartaoEmpresa.bce_cnpjcredenciadora, BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito,
                            BandeiraCartaoEmpresa.bce_taxapadraodebito, BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo
                            from BandeiraCartaoEmpresa
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.bce_ativo = 1";

            // With an empty first word the query stays as above and returns every active row.
            if (!string.IsNullOrEmpty(nomebandeira))
            {
                // Matches active rows whose brand name or acquirer name contains the word, e.g.
                // '%VISA%'.
                sql += $@" and  (BandeiraCartao.bnd_nome like '%{TextoHelper.SafeSqlLiteral(nomebandeira)}%' or BandeiraCartaoEmpresa.bce_nomecredenciadora like '%{TextoHelper.SafeSqlLiteral(nomebandeira)}%') ";
            }
            return repositorioBandeiraCartaoEmpresa.ComandoSql(sql).ToList();
        }

        public BandeiraCartaoEmpresa Incluir(string nomeCredenciadoraBandeira, string cnpjAdquirinteCredenciadora)
        {
            var appService = new PdvAppService();
            // Supplies loc_id and ctc_id for the new record built below.
            var dadosPdv = appService.RetornaDadosPdv();

            var repositorioBandeira = new RepositorioBase<BandeiraCartao>(new BancoDados());
            // Reduced to the first word, which is used both for the brand lookup and, in upper
            // case, as the stored acquirer name.
            nomeCredenciadoraBandeira = TextoHelper.ConverterStringParaArray(nomeCredenciadoraBandeira.ToString(), ' ')[0];
            // Case-insensitive containment, so "mastercard" finds a brand named "MASTERCARD".
            var bandeira = repositorioBandeira.Buscar(b => b.bnd_nome.ToUpper().Contains(nomeCredenciadoraBandeira.ToUpper()));

            if (bandeira == null)
            {
                var service = new BandeiraCartaoAppService();
                var bandeiraRetorno = service.Listar();
                // The brand of the same NF-e code (bnd_tbandnfe) as the name; else id 99, the "other"
                // brand used for acquirers that match no listed brand. If both are absent, the first
                // listed brand is used, and First() throws when the list is empty.
                var tBand = (int)BandeiraCartaoAppService.RetornaBandeira(nomeCredenciadoraBandeira);
                bandeira = bandeiraRetorno.Where(b => b.bnd_tbandnfe == tBand).FirstOrDefault() ?? bandeiraRetorno.Where(b => b.bnd_id == 99).FirstOrDefault();
                //buscando a bandeira de outros. 99 outros registros que não estao listados.
                if (bandeira == null)
                {
                    bandeira = bandeiraRetorno.First();
                }
            }

            var service1 = new RepositorioBase<MaxDTO>(new BancoDados());
            // max() yields one row whose value is null when the table has no rows.
            var dados1 = service1.ComandoSql("select max(bce_id) as maximo from BandeiraCartaoEmpresa").First();

            // 9999 is used only when no maximum exists; otherwise the next id is maximum plus one,
            // e.g. 120 becomes 121.
            int max1 = 9999;
            if (dados1 != null)
            {
                if (dados1.maximo != null)
                {
                    max1 = (int)dados1.maximo + 1;
                }
            }

            var bandeiraCartaoEmpresa = new BandeiraCartaoEmpresa(max1, dadosPdv.loc_id, bandeira.bnd_id, dadosPdv.ctc_id, cnpjAdquirinteCredenciadora, nomeCredenciadoraBandeira.ToUpper(), 1, 0, 30, 0, true);
            // The record is saved locally before the sync attempt, so it stays saved whatever
            // EnviarApi does.
            _repositorio.Incluir(bandeiraCartaoEmpresa);
            EnviarApi(bandeiraCartaoEmpresa);
            return bandeiraCartaoEmpresa;
        }

        public void EnviarApi(BandeiraCartaoEmpresa dados)
        {
            var appService = new SincronizaDadosAppService();
            string json = JsonConvert.SerializeObject(dados);
            // Target endpoint and method for the sync service, with bce_id as the key that
            // identifies the record.
            var pendencia = new SincronizacaoDadosPendentes("BandeiraCartaoEmpresa/IncluirByPdv", "POST", json, "BandeiraCartaoEmpresa", dados.bce_id, "bce_id", null, false, false, 0, 0);
            appService.Incluir(pendencia);
            // Enviar receives the Id of the entry queued on the line above, so the two calls must
            // stay in this order.
            appService.Enviar(pendencia.Id);
        }
    }
}
