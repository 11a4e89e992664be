/*
 * Manages card-brand fee records for a location. A fee row belongs to a location only through its
 * BandeiraCartaoEmpresa, so every read and write first calls
 * BandeiraCartaoEmpresaAppService.Buscar with the location and bce_id and treats null as "not this
 * location". Lists and counts use raw SQL that joins fees to the company brand and to the brand
 * itself, binding codigoLocal as {0} and the text filter as {1} and {2}. Every method opens a new
 * context, so each Commit covers only that call's changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class TaxasBandeirasFaturamentoAppService : ITaxasBandeirasFaturamentoAppService
    {
        public TaxasBandeirasFaturamento Buscar(long codigoLocal, long taxabandeirafaturamentoId)
        {
            var bandeirCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            var taxasBandeirasFaturamentoRepository = new TaxasBandeirasFaturamentoRepository(new MelbeTroContext());

            // A missing id and a fee owned by another location both return null, so callers cannot
            // tell the two apart.
            var getTaxasBandeirasFaturamento = taxasBandeirasFaturamentoRepository.BuscarPorId(taxabandeirafaturamentoId);
            if (getTaxasBandeirasFaturamento == null)
            {
                return null;
            }
            var getBandeiraCartaoEmpresa = bandeirCartaoEmpresaAppService.Buscar(codigoLocal, getTaxasBandeirasFaturamento.bce_id);
            if(getBandeiraCartaoEmpresa == null)
            {
                return null;
            }

            return getTaxasBandeirasFaturamento;


        }

        public TaxasBandeirasFaturamento Editar(long codigoLocal, TaxasBandeirasFaturamento dados)
        {
            var bandeirCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            var taxasBandeirasFaturamentoRepository = new TaxasBandeirasFaturamentoRepository(new MelbeTroContext());

            // Checks run in a fixed order: the stored row must exist, its brand must belong to the
            // location, and the brand in the incoming data must belong to it too. This keeps a fee
            // from being moved onto another location's brand.
            var existeTaxasBandeirasFaturamento = taxasBandeirasFaturamentoRepository.BuscarPorId(dados.tbf_id);
            if(existeTaxasBandeirasFaturamento == null)
            {
                throw new Exception("Registro não encontrado!");
            }

            var getBandeiraCartaoEmpresa = bandeirCartaoEmpresaAppService.Buscar(codigoLocal, existeTaxasBandeirasFaturamento.bce_id);
            if (getBandeiraCartaoEmpresa == null)
            {
                throw new Exception("O Registro não pertence a esta filial!");
            }
            if (bandeirCartaoEmpresaAppService.Buscar(codigoLocal, dados.bce_id) == null)
            {
                throw new Exception("A bandeira de cartao informada não pertence a esta filial!");
            }
            // From here on, the incoming object, not the fetched one, is what gets passed to
            // Editar, committed and returned.
            existeTaxasBandeirasFaturamento = dados;
            taxasBandeirasFaturamentoRepository.Editar(existeTaxasBandeirasFaturamento);
            taxasBandeirasFaturamentoRepository.Commit();
            return existeTaxasBandeirasFaturamento;
        }

        public bool Excluir(long codigoLocal, long taxabandeirafaturamentoId)
        {
            var bandeirCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            var taxasBandeirasFaturamentoRepository = new TaxasBandeirasFaturamentoRepository(new MelbeTroContext());

            var existeTaxasBandeirasFaturamento = taxasBandeirasFaturamentoRepository.BuscarPorId(taxabandeirafaturamentoId);
            if (existeTaxasBandeirasFaturamento == null)
            {
                throw new Exception("Registro não encontrado!");
            }

            // Deletion needs the same ownership check as editing. The row is removed and committed
            // only after the check passes, and true is returned only on that path because every
            // failure throws.
            var getBandeiraCartaoEmpresa = bandeirCartaoEmpresaAppService.Buscar(codigoLocal, existeTaxasBandeirasFaturamento.bce_id);

            if(getBandeiraCartaoEmpresa == null)
            {
                throw new Exception("O Registro não pertence a esta filial!");
            }
            taxasBandeirasFaturamentoRepository.Deletar(existeTaxasBandeirasFaturamento);
            taxasBandeirasFaturamentoRepository.Commit();
            return true;
        }


        public TaxasBandeirasFaturamento Incluir(long codigoLocal, TaxasBandeirasFaturamento dados)
        {
            var bandeirCartaoEmpresaAppService = new BandeiraCartaoEmpresaAppService();
            // Ownership of the requested brand is checked before any fee repository is created, so
            // a refused insert never reaches Inserir.
            var getBandeiraCartaoEmpresa = bandeirCartaoEmpresaAppService.Buscar(codigoLocal, dados.bce_id);

            if(getBandeiraCartaoEmpresa == null)
            {
                throw new Exception("A bandeira de cartao informada não pertence a esta filial!");
            }

            var taxasBandeirasFaturamentoRepository = new TaxasBandeirasFaturamentoRepository(new MelbeTroContext());
            taxasBandeirasFaturamentoRepository.Inserir(dados);
            taxasBandeirasFaturamentoRepository.Commit();
            return dados;

        }

        /// <summary>
        /// Returns an unpaged list of the location's fees, with the brand id and name added to each
        /// row.
        /// </summary>
        public IQueryable<TaxasBandeirasFaturamentoDTO> Listar(long codigoLocal, bool apenasAtivos=true)
        {
            var repTaxasBandeirasFaturamentoRepository = new RepositoryBase<TaxasBandeirasFaturamentoDTO>(new MelbeTroContext());
            var parametros = new List<object>()
            {
               codigoLocal
            };
            var _sql = @"select TaxasBandeirasFaturamento.*, BandeiraCartao.bnd_id, BandeiraCartao.bnd_nome from TaxasBandeirasFaturamento
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = TaxasBandeirasFaturamento.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (apenasAtivos)
            {
                // The active flag lives on the company brand, not on the fee row itself.
                _sql += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }
            return repTaxasBandeirasFaturamentoRepository.ComandoSql(_sql, parametros);
        }

        public IQueryable<TaxasBandeirasFaturamentoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true)
        {
            var repTaxasBandeirasFaturamentoRepository = new RepositoryBase<TaxasBandeirasFaturamentoDTO>(new MelbeTroContext());
            var parametros = new List<object>()
            {
               codigoLocal
            };
            var _sql = @"select TaxasBandeirasFaturamento.*, BandeiraCartao.bnd_id, BandeiraCartao.bnd_nome from TaxasBandeirasFaturamento
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = TaxasBandeirasFaturamento.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (apenasAtivos)
            {
                _sql += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} receives RetornaNumeros(filtro) with a trailing % for a prefix match on
                // bce_cnpjcredenciadora, or an empty string when that result is empty. {2} wraps
                // the whole filter in % and serves both name columns; for example, "visa" gives
                // "%visa%".
                parametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parametros.Add("%" + filtro + "%");
                _sql += @" AND (BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2})";
            }

            // ordem carries a direction mark followed by a column. For example, "-bnd_nome" gives
            // ORDER BY bnd_nome DESC, and any first character other than + means DESC. The rest
            // must look like an identifier before it is spliced into the SQL; a one-character or
            // non-matching ordem adds no ORDER BY.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z_][A-Za-z0-9_.]*$"))
            {
                _sql += $" ORDER BY {ordem.Substring(1, ordem.Length - 1)} {(ordem[0] == '+' ? "ASC" : "DESC")}";

                // Paging is nested under ordering, so pages are cut only when a valid ordem is
                // given. Pages count from 1: pagina 3 with nroRegistros 10 gives OFFSET 20 ROWS
                // FETCH NEXT 10 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    _sql += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + (nroRegistros) + " ROWS ONLY";
                }
            }

            return repTaxasBandeirasFaturamentoRepository.ComandoSql(_sql, parametros);
        }

        public int TotalRegistros(long codigoLocal, string filtro = null)
        {
            var repBandeiraCartaoEmpresa = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            var parametros = new List<object>()
            {
                codigoLocal
            };
            // Uses the same joins, location bind and text filter as Listar and returns the
            // TotalRegistros value of the count.
            var _sql = @"select count(TaxasBandeirasFaturamento.tbf_id) as TotalRegistros from TaxasBandeirasFaturamento
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = TaxasBandeirasFaturamento.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where BandeiraCartaoEmpresa.loc_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parametros.Add("%" + filtro + "%");
                _sql += @" AND (BandeiraCartaoEmpresa.bce_cnpjcredenciadora ilike {1} or BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {2} or BandeiraCartao.bnd_nome ilike {2})";
            }

            // A COUNT query yields a single row, so First reads the total from it.
            return repBandeiraCartaoEmpresa.ComandoSql(_sql, parametros).First().TotalRegistros;
        }
    }
}
