/*
 * Lists card brands together with one location's settings for them, counts those same rows,
 * returns a brand's logo and supplies the active brands for sync. Both Listar overloads and
 * TotalRegistros build the same raw SQL. It joins every brand to that location's settings, their
 * checking account and bank, and adds an optional active filter and an optional text filter. The
 * values sit in a parameter list that the {0} to {2} placeholders index into. The listing methods
 * then load each configured row's installment rates with one further query per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public class BandeiraCartaoAppService : EntidadeDownloadAppService, IBandeiraCartaoAppService
    {
        /// <summary>
        /// Unpaged, unordered listing; each call opens two fresh contexts, one per repository.
        /// </summary>
        public IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro = null, bool apenasAtivos = true)
        {
            RepositoryBase<BandeiraCartaoEmpresaDTO> repositorio = new RepositoryBase<BandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO> repositorioTaxa = new RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO>(new MelbeTroContext());
            List<object> listaParametros = new List<object>();
            // Slot {0} is always the location id.
            listaParametros.Add(codigoLocal);
            string where = String.Empty;
            // The location id sits in the join condition, not in WHERE, so brands with no settings
            // at this location still appear, with null settings, account and bank columns.
            string comandoSql = @"select BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.bce_cnpjcredenciadora, BandeiraCartaoEmpresa.bce_nomecredenciadora,
                            BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito, BandeiraCartaoEmpresa.bce_taxapadraodebito, BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, 
                            BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo, 
                            BandeiraCartao.bnd_nome, BandeiraCartao.bnd_id, ContaCorrente.ctc_id, ContaCorrente.ctc_numeroconta, ContaCorrente.ctc_digitoverificadorconta, 
                            ContaCorrente.ctc_numeroagencia, ContaCorrente.ctc_digitoverificadoragencia, ContaCorrente.ctc_descricao, Banco.ban_id, Banco.ban_descricao from BandeiraCartao
                            left outer join BandeiraCartaoEmpresa on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id and BandeiraCartaoEmpresa.loc_id = {0})
                            left outer join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            left outer join Banco on (Banco.ban_id = ContaCorrente.ban_id)";

            // With only apenasAtivos the clause is "BandeiraCartao.bnd_ativo = true"; when a
            // filter is added, " AND " joins the two parts.
            if (apenasAtivos)
            {
                where += "BandeiraCartao.bnd_ativo = true";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                // Slot {1} is the result of TextoHelper.RetornaNumeros(filtro) plus a trailing %,
                // used as a prefix pattern on CNPJ and account number. An empty result gives an
                // empty pattern, which ilike matches only against empty values. For example, if it
                // returns "12345" for "12.345", {1} is "12345%" and {2} is "%12.345%".
                listaParametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                // Slot {2} wraps the raw filter for a case-insensitive substring match on names
                // and descriptions.
                listaParametros.Add("%" + filtro + "%");
                if (!string.IsNullOrEmpty(where))
                {
                    where += " AND ";
                }
                where += "(BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2} or ContaCorrente.ctc_descricao ilike {2} or ContaCorrente.ctc_numeroconta ilike {1} or Banco.ban_descricao ilike {2})";
            }
            // The clause is appended only when one of the parts above was written, so where is
            // never empty here; with neither part, every brand is returned.
            if (!string.IsNullOrEmpty(filtro) | apenasAtivos)
            {
                comandoSql = comandoSql + " where " + where;
            }
            List<BandeiraCartaoEmpresaDTO> lista = repositorio.ComandoSql(comandoSql, listaParametros).ToList();
            int posicao = 0;
            foreach (BandeiraCartaoEmpresaDTO bce in lista)
            {
                // Every row gets a non-null rate list, left empty for brands with no settings at
                // this location (null bce_id from the left join).
                lista[posicao].taxasCartaoCreditoParcelados = new List<DadosTaxaCartaoCreditoParcelaDTO>();
                if (bce.bce_id.HasValue)
                {
                    // bce_id is a number formatted into the text, so this query takes no parameter
                    // list; it costs one round trip per configured row.
                    lista[posicao].taxasCartaoCreditoParcelados = repositorioTaxa.ComandoSql(string.Format("SELECT tcp_parcelaminima, tcp_parcelamaxima, tcp_taxa from TaxasCartaoCreditoParcelado where bce_id = {0}", bce.bce_id.Value)).ToList();
                }
                posicao++;
            }
            return lista.AsQueryable();
        }

        /// <summary>
        /// Same query and rate loading as the three-argument overload, plus an optional ORDER BY;
        /// ordem is a direction character followed by a column name.
        /// </summary>
        public IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true)
        {
            RepositoryBase<BandeiraCartaoEmpresaDTO> repositorio = new RepositoryBase<BandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO> repositorioTaxa = new RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO>(new MelbeTroContext());
            List<object> listaParametros = new List<object>();
            listaParametros.Add(codigoLocal);
            string where = String.Empty;
            string comandoSql = @"select BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.bce_cnpjcredenciadora, BandeiraCartaoEmpresa.bce_nomecredenciadora,
                            BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito, BandeiraCartaoEmpresa.bce_taxapadraodebito, BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, 
                            BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo, 
                            BandeiraCartao.bnd_nome, BandeiraCartao.bnd_id, ContaCorrente.ctc_id, ContaCorrente.ctc_numeroconta, ContaCorrente.ctc_digitoverificadorconta, 
                            ContaCorrente.ctc_numeroagencia, ContaCorrente.ctc_digitoverificadoragencia, ContaCorrente.ctc_descricao, Banco.ban_id, Banco.ban_descricao from BandeiraCartao
                            left outer join BandeiraCartaoEmpresa on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id and BandeiraCartaoEmpresa.loc_id = {0})
                            left outer join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            left outer join Banco on (Banco.ban_id = ContaCorrente.ban_id)";

            if (apenasAtivos)
            {
                where += "BandeiraCartao.bnd_ativo = true";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                listaParametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                listaParametros.Add("%" + filtro + "%");
                if (!string.IsNullOrEmpty(where))
                {
                    where += " AND ";
                }
                where += "(BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2} or ContaCorrente.ctc_descricao ilike {2} or ContaCorrente.ctc_numeroconta ilike {1} or Banco.ban_descricao ilike {2})";
            }
            if (!string.IsNullOrEmpty(filtro) | apenasAtivos)
            {
                comandoSql = comandoSql + " where " + where;
            }
            // A null or empty ordem leaves the result unordered; otherwise the first character is
            // always read as the direction.
            string colunaOrdem = string.IsNullOrEmpty(ordem) ? String.Empty : ordem.Substring(1, ordem.Length - 1);
            // Only a name made of letters, digits, underscores and dots is concatenated into the
            // SQL; anything else, including an empty name, leaves the query unordered. For
            // example, "+bnd_nome" gives "ORDER BY bnd_nome ASC" and "-Banco.ban_descricao" gives
            // DESC.
            if (Regex.IsMatch(colunaOrdem, @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
            {
                // Any first character other than '+' yields DESC. ordem[0] is reached only after
                // the name matched, so ordem is non-null and at least two characters long here.
                comandoSql = comandoSql + " ORDER BY " + colunaOrdem + " " + (ordem[0] == '+' ? "ASC" : "DESC");
            }
            List<BandeiraCartaoEmpresaDTO> lista = repositorio.ComandoSql(comandoSql, listaParametros).ToList();
            int posicao = 0;
            foreach (BandeiraCartaoEmpresaDTO bce in lista)
            {
                // Non-null rate list per row, filled only when the brand has settings at this
                // location.
                lista[posicao].taxasCartaoCreditoParcelados = new List<DadosTaxaCartaoCreditoParcelaDTO>();
                if (bce.bce_id.HasValue)
                {
                    lista[posicao].taxasCartaoCreditoParcelados = repositorioTaxa.ComandoSql(string.Format("SELECT tcp_parcelaminima, tcp_parcelamaxima, tcp_taxa from TaxasCartaoCreditoParcelado where bce_id = {0}", bce.bce_id.Value)).ToList();
                }
                posicao++;
            }
            return lista.AsQueryable();
        }

        /// <summary>
        /// Builds the same joins and filter as Listar, so the count matches the rows Listar would
        /// return.
        /// </summary>
        public int TotalRegistros(long codigoLocal, string filtro = null, bool apenasAtivos = true)
        {
            RepositoryBase<BandeiraCartaoEmpresaDTO> repositorio = new RepositoryBase<BandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            RepositoryBase<NroRegistrosDTO> repositorioLeve = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            List<object> listaParametros = new List<object>();
            listaParametros.Add(codigoLocal);
            string where = String.Empty;
            // Counts brand rows after the joins, again with {0} in the join condition rather than
            // in WHERE.
            string comandoSql = @"select distinct COUNT(BandeiraCartao.bnd_id) as TotalRegistros from BandeiraCartao
                            left outer join BandeiraCartaoEmpresa on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id and BandeiraCartaoEmpresa.loc_id = {0})
                            left outer join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            left outer join Banco on (Banco.ban_id = ContaCorrente.ban_id) ";

            if (apenasAtivos)
            {
                where += "BandeiraCartao.bnd_ativo = true";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                listaParametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                listaParametros.Add("%" + filtro + "%");
                if (!string.IsNullOrEmpty(where))
                {
                    where += " AND ";
                }
                where += "(BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2} or ContaCorrente.ctc_descricao ilike {2} or ContaCorrente.ctc_numeroconta ilike {1} or Banco.ban_descricao ilike {2})";
            }
            if (!string.IsNullOrEmpty(filtro) | apenasAtivos)
            {
                comandoSql = comandoSql + " where " + where;
            }
            List<BandeiraCartaoEmpresaDTO> lista = repositorio.ComandoSql(comandoSql, listaParametros).ToList();
            // The alias TotalRegistros lets the result map onto NroRegistrosDTO; First() expects
            // the count query to return a row.
            return repositorioLeve.ComandoSql(comandoSql, listaParametros).First().TotalRegistros;
        }

        public byte[] RetornaLogo(int bandeiraCartaoId)
        {
            MelbeTroContext contexto = new MelbeTroContext();
            BandeiraCartaoRepository repositorio = new BandeiraCartaoRepository(contexto);
            // Null when no brand has this id; otherwise the stored logo bytes are returned as they
            // are.
            BandeiraCartao card = repositorio.BuscarPorId(bandeiraCartaoId);
            if (card == null)
            {
                return null;
            }
            return card.bnd_logo;
        }

        /// <summary>
        /// Sync payload: every brand with bnd_ativo true, filtered on nothing else, with total set
        /// to 1.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            BandeiraCartaoRepository rep = new BandeiraCartaoRepository(new MelbeTroContext());
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            retorno.dados = rep.Consultar(b => b.bnd_ativo == true);
            retorno.total = 1;
            return retorno;
        }
    }
}
