/*
 * Reads and writes the per-local card brand records kept in BandeiraCartaoEmpresa, along with
 * their installment rate rows in TaxasCartaoCreditoParcelado. Each method builds its own
 * repositories over a new MelbeTroContext, so calls share no state, and every write commits before
 * the method returns. The read methods run raw SQL through RepositoryBase.ComandoSql, where each
 * {n} placeholder refers to position n in the queryParams list. When a brand is saved, the brand
 * row is committed first and its installment rows are written afterwards in a separate context.
 * The listings attach installment rows with one extra query per returned brand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    /// <summary>
    /// Overrides DownloadDados from EntidadeDownloadAppService for sync downloads. The remaining
    /// methods serve create, edit, delete and list screens, each scoped by codigoLocal.
    /// </summary>
    public class BandeiraCartaoEmpresaAppService : EntidadeDownloadAppService, IBandeiraCartaoEmpresaAppService
    {

        /// <summary>
        /// Matches on both loc_id and bce_id, so an id that belongs to another local is not found.
        /// </summary>
        public BandeiraCartaoEmpresa Buscar(long codigoLocal, long codigoBandeiraCartaoEmpresa) => new BandeiraCartaoEmpresaRepository(new MelbeTroContext()).Buscar(b => b.loc_id == codigoLocal && b.bce_id == codigoBandeiraCartaoEmpresa);

        /// <summary>
        /// Both sides are upper-cased, so the match is a case-insensitive substring test on
        /// bce_nomecredenciadora. For example, "abc" matches a stored "Credenciadora ABC Ltda".
        /// </summary>
        public BandeiraCartaoEmpresa BuscarByNome(long codigoLocal, string nomeBandeira) => new BandeiraCartaoEmpresaRepository(new MelbeTroContext()).Buscar(b => b.loc_id == codigoLocal && b.bce_nomecredenciadora.ToUpper().Contains(nomeBandeira.ToUpper()));

        /// <summary>
        /// Returns a flat column set for every brand of the local. When dataSincro is given, only
        /// rows whose data_sincro is later than that date are returned.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var bdBandeiraCartaoEmpresa = new RepositoryBase<BandeiraCartaoEmpresaDownloadDTO>(new MelbeTroContext());
            List<object> queryParams = new List<object>();
            queryParams.Add(codigoLocal);

            string sqlCommand = @" SELECT BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.bnd_id, BandeiraCartaoEmpresa.ctc_id, BandeiraCartaoEmpresa.bce_cnpjcredenciadora,
                                 BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito, BandeiraCartaoEmpresa.bce_taxapadraodebito, 
                                 BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo
                                 FROM BandeiraCartaoEmpresa
                                 WHERE BandeiraCartaoEmpresa.loc_id = {0}";
            // codigoLocal sits at index 0. The date is appended only together with the clause that
            // uses {1}, which keeps each placeholder pointing at the right list position.
            if (dataSincro.HasValue)
            {
                queryParams.Add(dataSincro);
                sqlCommand += " AND BandeiraCartaoEmpresa.data_sincro > {1}";
            }

            RetornoSincroDTO retorno = new RetornoSincroDTO()
            {
                dados = bdBandeiraCartaoEmpresa.ComandoSql(sqlCommand, queryParams),
                total = 1
            };

            return retorno;
        }

        /// <summary>
        /// Overwrites every editable field of an existing brand of this local, then replaces its
        /// installment rows with the ones in the DTO. It throws when the brand is not found for
        /// this local.
        /// </summary>
        public BandeiraCartaoEmpresa Editar(long codigoLocal, BandeiraCartaoEmpresaDTO dados)
        {
            var bdBandeiraCartaoEmpresa = new BandeiraCartaoEmpresaRepository(new MelbeTroContext());
            var bandeiraCartaoEmpresa = bdBandeiraCartaoEmpresa.Buscar(b => b.loc_id == codigoLocal && b.bce_id == dados.bce_id);
            if (bandeiraCartaoEmpresa == null)
            {
                throw new Exception("Registro não encontrado!");
            }

            // bce_ativo and ctc_id are read through .Value, so a DTO that leaves either null makes
            // Nullable throw InvalidOperationException here. The other numeric fields fall back to
            // 0 instead.
            bandeiraCartaoEmpresa.SetBce_ativo(dados.bce_ativo.Value);
            bandeiraCartaoEmpresa.SetBce_cnpjCredenciadora(new CNPJ(dados.bce_cnpjcredenciadora));
            bandeiraCartaoEmpresa.SetBce_nomeCredenciadora(dados.bce_nomecredenciadora);
            bandeiraCartaoEmpresa.SetBce_nroDiasRecebimentoCredito(dados.bce_nrodiasrecebimentocredito.HasValue ? dados.bce_nrodiasrecebimentocredito.Value : 0);
            bandeiraCartaoEmpresa.SetBce_nroDiasRecebimentoDebito(dados.bce_nrodiasrecebimentodebito.HasValue ? dados.bce_nrodiasrecebimentodebito.Value : 0);
            bandeiraCartaoEmpresa.SetBce_taxaPadraoCredito(dados.bce_taxapadraocredito.HasValue ? dados.bce_taxapadraocredito.Value : 0);
            bandeiraCartaoEmpresa.SetBce_taxaPadraoDebito(dados.bce_taxapadraodebito.HasValue ? dados.bce_taxapadraodebito.Value : 0);
            bandeiraCartaoEmpresa.SetBnd_id(dados.bnd_id);
            bandeiraCartaoEmpresa.SetCtc_id(dados.ctc_id.Value);
            // loc_id is set from the codigoLocal parameter, which keeps the record under the local
            // it was found in.
            bandeiraCartaoEmpresa.SetLoc_id(codigoLocal);

            bdBandeiraCartaoEmpresa.Editar(bandeiraCartaoEmpresa);
            bdBandeiraCartaoEmpresa.Commit();

            // The installment rows are replaced as a whole. Every existing row for this bce_id is
            // deleted and committed, then the DTO's rows are inserted through a second context. An
            // empty DTO list leaves the brand with no installment rows. If the insert step fails,
            // the deletion has already been committed.
            var bdTaxasCartaoCreditoParcelado = new TaxasCartaoCreditoParceladoRepository(new MelbeTroContext());

            var taxasCartaoCreditoParceladas = bdTaxasCartaoCreditoParcelado.Consultar(c => c.bce_id == dados.bce_id);

            if (taxasCartaoCreditoParceladas.Count() > 0)
            {
                foreach (var taxa in taxasCartaoCreditoParceladas)
                {
                    bdTaxasCartaoCreditoParcelado.Deletar(taxa);
                }
                bdTaxasCartaoCreditoParcelado.Commit();
            }

            // Unlike the create path, this method does not reset bce_taxapadraocredito when
            // installment rows are present.
            if (dados.taxasCartaoCreditoParcelados.Count > 0)
            {
                var bdIncluirTaxasCartaoCreditoParcelado = new TaxasCartaoCreditoParceladoRepository(new MelbeTroContext());

                foreach (var taxasCartaoCreditoParcelado in dados.taxasCartaoCreditoParcelados)
                {
                    // Each new row copies only the minimum installment, maximum installment and
                    // rate from the DTO entry. The bce_id comes from the loaded entity, not from
                    // the DTO.
                    var newtaxasCartaoCreditoParcelado = new TaxasCartaoCreditoParcelado(bandeiraCartaoEmpresa.bce_id, taxasCartaoCreditoParcelado.tcp_parcelaminima, taxasCartaoCreditoParcelado.tcp_parcelamaxima, taxasCartaoCreditoParcelado.tcp_taxa);
                    bdIncluirTaxasCartaoCreditoParcelado.Inserir(newtaxasCartaoCreditoParcelado);
                }

                bdIncluirTaxasCartaoCreditoParcelado.Commit();
            }

            return bandeiraCartaoEmpresa;
        }

        /// <summary>
        /// Returns true after deleting and committing the row. A missing record throws instead, so
        /// this method never returns false.
        /// </summary>
        public bool Excluir(long codigoLocal, long codigoBandeiraCartaoEmpresa)
        {
            var db = new BandeiraCartaoEmpresaRepository(new MelbeTroContext());
            var bandeiraCartaoEmpresa = db.Buscar(b => b.loc_id == codigoLocal && b.bce_id == codigoBandeiraCartaoEmpresa);
            if (bandeiraCartaoEmpresa != null)
            {
                db.Deletar(bandeiraCartaoEmpresa);
                db.Commit();
                return true;
            }

            throw new Exception("Registro não encontrado!");
        }

        public BandeiraCartaoEmpresa Incluir(BandeiraCartaoEmpDTO dados)
        {
            // This overload creates the record as active. Its two day counts are passed through as
            // given, without defaulting to 0.
            CNPJ cnpj = new CNPJ(dados.bce_cnpjcredenciadora);
            // Inserts and commits in one step. No installment rows are written on this path.
            var db = new BandeiraCartaoEmpresaRepository(new MelbeTroContext());
            var bandeiraCartaoEmpresa = new BandeiraCartaoEmpresa(dados.loc_id, dados.bnd_id, dados.ctc_id, cnpj, dados.bce_nomecredenciadora, dados.bce_nrodiasrecebimentodebito, dados.bce_taxapadraodebito.HasValue ? dados.bce_taxapadraodebito.Value : 0, dados.bce_nrodiasrecebimentocredito, dados.bce_taxapadraocredito.HasValue ? dados.bce_taxapadraocredito.Value : 0, true);
            db.Inserir(bandeiraCartaoEmpresa);
            db.Commit();
            return bandeiraCartaoEmpresa;
        }

        /// <summary>
        /// Creates a brand under codigoLocal and, when the DTO carries installment rows, inserts
        /// them after the brand has been committed.
        /// </summary>
        public BandeiraCartaoEmpresa Incluir(long codigoLocal, BandeiraCartaoEmpresaDTO dados)
        {
            var db = new BandeiraCartaoEmpresaRepository(new MelbeTroContext());

            // Any installment row causes the DTO's default credit rate to be overwritten with 0
            // before the entity is built, so credit rates come only from the installment rows. For
            // example, a DTO with a credit rate of 2.5 and two installment rows is stored with 0.
            // The caller's DTO object is changed as well.
            if (dados.taxasCartaoCreditoParcelados.Count > 0)
            {
                dados.bce_taxapadraocredito = 0;
            }

            // ctc_id and bce_ativo are read through .Value and throw if null. The two day counts
            // and the two rates default to 0 when they are null.
            var bandeiraCartaoEmpresa = new BandeiraCartaoEmpresa(codigoLocal, dados.bnd_id, dados.ctc_id.Value, new CNPJ(dados.bce_cnpjcredenciadora), dados.bce_nomecredenciadora, dados.bce_nrodiasrecebimentodebito.HasValue ? dados.bce_nrodiasrecebimentodebito.Value : 0, dados.bce_taxapadraodebito.HasValue ? dados.bce_taxapadraodebito.Value : 0, dados.bce_nrodiasrecebimentocredito.HasValue ? dados.bce_nrodiasrecebimentocredito.Value : 0, dados.bce_taxapadraocredito.HasValue ? dados.bce_taxapadraocredito.Value : 0, dados.bce_ativo.Value);
            db.Inserir(bandeiraCartaoEmpresa);
            db.Commit();

            if (dados.taxasCartaoCreditoParcelados.Count > 0)
            {
                // The installment rows take bandeiraCartaoEmpresa.bce_id, which is read only after
                // the brand's Commit. They are written through a separate context with its own
                // commit.
                var bdIncluirTaxasCartaoCreditoParcelado = new TaxasCartaoCreditoParceladoRepository(new MelbeTroContext());

                foreach (var taxasCartaoCreditoParcelado in dados.taxasCartaoCreditoParcelados)
                {
                    var newtaxasCartaoCreditoParcelado = new TaxasCartaoCreditoParcelado(bandeiraCartaoEmpresa.bce_id, taxasCartaoCreditoParcelado.tcp_parcelaminima, taxasCartaoCreditoParcelado.tcp_parcelamaxima, taxasCartaoCreditoParcelado.tcp_taxa);
                    bdIncluirTaxasCartaoCreditoParcelado.Inserir(newtaxasCartaoCreditoParcelado);
                }

                bdIncluirTaxasCartaoCreditoParcelado.Commit();
            }

            return bandeiraCartaoEmpresa;
        }

        /// <summary>
        /// Lists the local's brands together with the bank and account descriptions. Because the
        /// joins are inner joins, a brand whose BandeiraCartao, ContaCorrente or Banco row is
        /// missing is left out.
        /// </summary>
        public IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, bool apenasAtivos = true)
        {
            var db = new RepositoryBase<BandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            var bdTaxasCartaoCreditoParcelado = new RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO>(new MelbeTroContext());
            List<object> queryParams = new List<object>();
            queryParams.Add(codigoLocal);

            string sqlCommand = @"select BandeiraCartaoEmpresa.*, BandeiraCartao.bnd_nome, ContaCorrente.ctc_id, ContaCorrente.ctc_numeroconta, ContaCorrente.ctc_digitoverificadorconta, 
                            ContaCorrente.ctc_numeroagencia, ContaCorrente.ctc_digitoverificadoragencia, ContaCorrente.ctc_descricao, Banco.ban_id, Banco.ban_descricao from BandeiraCartaoEmpresa
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            inner join Banco on (Banco.ban_id = ContaCorrente.ban_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";
            if (apenasAtivos)
            {
                sqlCommand += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            // ToList runs the query immediately. The AsQueryable returned at the end therefore
            // works over the in-memory list, not over the database.
            List<BandeiraCartaoEmpresaDTO> retorno = db.ComandoSql(sqlCommand, queryParams).ToList();
            // index moves in step with the foreach, so retorno[index] is always the same object as
            // bandeira.
            int index = 0;
            foreach (var bandeira in retorno)
            {
                // An empty list is assigned first, so taxasCartaoCreditoParcelados is never null
                // in the result, even when bce_id is null. One more query is sent for each brand
                // that has an id.
                retorno[index].taxasCartaoCreditoParcelados = new List<DadosTaxaCartaoCreditoParcelaDTO>();

                if (bandeira.bce_id.HasValue)
                {
                    retorno[index].taxasCartaoCreditoParcelados = bdTaxasCartaoCreditoParcelado.ComandoSql(string.Format("SELECT tcp_parcelaminima, tcp_parcelamaxima, tcp_taxa from TaxasCartaoCreditoParcelado where bce_id = {0}", bandeira.bce_id.Value)).ToList();
                }
                index++;
            }
            
            return retorno.AsQueryable();
        }

        /// <summary>
        /// Works like the other Listar overload, adding an optional text filter, sorting and
        /// paging. TotalRegistros gives the matching count across all pages.
        /// </summary>
        public IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true)
        {
            var db = new RepositoryBase<BandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            var bdTaxasCartaoCreditoParcelado = new RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO>(new MelbeTroContext());
            List<object> queryParams = new List<object>();
            queryParams.Add(codigoLocal);

            string sqlCommand = @"select BandeiraCartaoEmpresa.*, BandeiraCartao.bnd_nome, ContaCorrente.ctc_id, ContaCorrente.ctc_numeroconta, ContaCorrente.ctc_digitoverificadorconta, 
                            ContaCorrente.ctc_numeroagencia, ContaCorrente.ctc_digitoverificadoragencia, ContaCorrente.ctc_descricao, Banco.ban_id, Banco.ban_descricao from BandeiraCartaoEmpresa
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            inner join Banco on (Banco.ban_id = ContaCorrente.ban_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";
            if (apenasAtivos)
            {
                sqlCommand += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} is the RetornaNumeros result followed by "%", giving a prefix match on the
                // CNPJ and the account number. {2} is "%filtro%", giving a substring match on the
                // text columns. ilike makes both matches case-insensitive. When RetornaNumeros
                // gives an empty result, {1} is "", which only matches empty values.
                queryParams.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                queryParams.Add("%" + filtro + "%");

                sqlCommand +=
                    @" AND (BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2} or 
                      ContaCorrente.ctc_descricao ilike {2} or ContaCorrente.ctc_numeroconta ilike {1} or Banco.ban_descricao ilike {2})";
            }

            // The first character of ordem sets the direction: '+' gives ASC and any other
            // character gives DESC. The rest is the column name and must match the pattern,
            // otherwise no ordering is added. For example, "+bce_nomecredenciadora" gives ORDER BY
            // bce_nomecredenciadora ASC and "-ban_descricao" gives DESC. A lone "+" leaves an
            // empty name, fails the pattern and adds no ordering.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1, ordem.Length - 1), @"^[A-Za-z0-9_\.]+$"))
            {
                // Colocando ordenação
                sqlCommand += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '+' ? "ASC" : "DESC" );
                
                // Paging is added only inside the ordering branch, so results are unpaged when
                // ordem is missing or rejected. pagina counts from 1: pagina 3 with nroRegistros
                // 10 gives OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY.
                if (pagina.HasValue && nroRegistros.HasValue)
                {
                    // Colocando paginação
                    sqlCommand += " OFFSET " + (pagina.HasValue ? (int?)pagina.Value - 1 : (int?)null) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            List<BandeiraCartaoEmpresaDTO> retorno = db.ComandoSql(sqlCommand, queryParams).ToList();
            int index = 0;
            foreach (var bandeira in retorno)
            {
                retorno[index].taxasCartaoCreditoParcelados = new List<DadosTaxaCartaoCreditoParcelaDTO>();

                if (bandeira.bce_id.HasValue)
                {
                    retorno[index].taxasCartaoCreditoParcelados = bdTaxasCartaoCreditoParcelado.ComandoSql(string.Format("SELECT tcp_parcelaminima, tcp_parcelamaxima, tcp_taxa from TaxasCartaoCreditoParcelado where bce_id = {0}", bandeira.bce_id.Value)).ToList();
                }
                index++;
            }

            return retorno.AsQueryable();

        }

        /// <summary>
        /// Counts brands through the same inner joins and active filter as Listar. Rows that Listar
        /// drops because of a missing join are not counted. Ordering and paging are not applied, so
        /// the result is the total across all pages.
        /// </summary>
        public int TotalRegistros(long codigoLocal, string filtro = null, bool apenasAtivos = true)
        {
            var db = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            List<object> queryParams = new List<object>();
            queryParams.Add(codigoLocal);

            string sqlCommand = @"select count(BandeiraCartaoEmpresa.bce_id) as TotalRegistros
                            from BandeiraCartaoEmpresa
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            inner join ContaCorrente on (ContaCorrente.ctc_id = BandeiraCartaoEmpresa.ctc_id)
                            inner join Banco on (Banco.ban_id = ContaCorrente.ban_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (apenasAtivos)
            {
                sqlCommand += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // This must build the same parameters and WHERE text as the filtered Listar, so
                // that the count agrees with the listed rows.
                queryParams.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                queryParams.Add("%" + filtro + "%");

                sqlCommand +=
                    @" AND (BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2} or 
                      ContaCorrente.ctc_descricao ilike {2} or ContaCorrente.ctc_numeroconta ilike {1} or Banco.ban_descricao ilike {2})";
            }

            // An aggregate count with no GROUP BY returns exactly one row, so First reads the
            // total from it.
            return db.ComandoSql(sqlCommand, queryParams).First().TotalRegistros;
        }

        /// <summary>
        /// Returns only active brands of the local. It joins BandeiraCartao alone, so a brand is
        /// listed even without a matching ContaCorrente or Banco row. It adds bnd_logo and
        /// bnd_tbandnfe to the columns.
        /// </summary>
        public IQueryable<ListarBandeiraCartaoEmpresaDTO> ListarAtivos(long codigoLocal)
        {
            var db = new RepositoryBase<ListarBandeiraCartaoEmpresaDTO>(new MelbeTroContext());
            var bdTaxasCartaoCreditoParcelado = new RepositoryBase<DadosTaxaCartaoCreditoParcelaDTO>(new MelbeTroContext());
            List<object> queryParams = new List<object>();
            queryParams.Add(codigoLocal);

            string sqlCommand = @"SELECT BandeiraCartaoEmpresa.bce_id, BandeiraCartaoEmpresa.loc_id, BandeiraCartaoEmpresa.ctc_id,
                            BandeiraCartaoEmpresa.bnd_id, BandeiraCartao.bnd_nome, BandeiraCartao.bnd_logo, BandeiraCartao.bnd_tbandnfe,
                            BandeiraCartaoEmpresa.bce_cnpjcredenciadora, BandeiraCartaoEmpresa.bce_nomecredenciadora, BandeiraCartaoEmpresa.bce_nrodiasrecebimentodebito,
                            BandeiraCartaoEmpresa.bce_taxapadraodebito, BandeiraCartaoEmpresa.bce_nrodiasrecebimentocredito, BandeiraCartaoEmpresa.bce_taxapadraocredito, BandeiraCartaoEmpresa.bce_ativo
                        FROM BandeiraCartaoEmpresa
                        INNER JOIN BandeiraCartao ON (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                        WHERE BandeiraCartaoEmpresa.bce_ativo = true AND BandeiraCartaoEmpresa.loc_id = {0}";

            // Installment rows are not attached here; each item carries only the selected brand
            // columns.
            List <ListarBandeiraCartaoEmpresaDTO> retorno = db.ComandoSql(sqlCommand, queryParams).ToList();

            return retorno.AsQueryable();
        }


    }
}
