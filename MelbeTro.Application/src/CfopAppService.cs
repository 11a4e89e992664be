/*
 * Serves CFOP records in several ways: free-text search, a code range, fixed lists chosen by
 * operation and states, selection by a TipoCfop flag, and lookup of one code. The class holds no
 * fields, and each method builds its own MelbeTroContext and repository, so calls share no state
 * and may come in any order. Four methods return an IQueryable<Cfop> from the repository;
 * BuscaCfop returns a single Cfop. The two raw-SQL methods hand command text to ComandoSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    /// <summary>
    /// Implements ICfopAppService and has no constructor arguments, so it can be created directly
    /// with new.
    /// </summary>
    public class CfopAppService : ICfopAppService
    {
        /// <summary>
        /// A null or empty filtro returns every row through ListarTodos. Otherwise both sides are
        /// lowercased, which makes this a case-insensitive substring match on either the
        /// description or the code. For example, "VENDA" matches a description containing "venda",
        /// and "510" matches code 5101.
        /// </summary>
        public IQueryable<Cfop> ListarTodos(string filtro = null)
        {
            CfopRepository cfopRepository = new CfopRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
                return cfopRepository.Consultar(c => c.cfo_descricao.ToLower().Contains(filtro.ToLower()) || c.cfo_cfop.ToLower().Contains(filtro.ToLower()));

            return cfopRepository.ListarTodos();
        }

        /// <summary>
        /// Selects an inclusive range on cfo_cfop. The two ints become strings and the SQL casts
        /// them to text, so the bounds are compared as text, not as numbers. With four-digit codes,
        /// bounds 5000 and 5999 select codes 5000 through 5999.
        /// </summary>
        public IQueryable<Cfop> ListarCfopTipo(int tipoCfopIni, int tipoCfopFim)
        {
            RepositoryBase<Cfop> _repCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
            List<object> paramSql = new List<object>();

            string tipoCfopI = Convert.ToString(tipoCfopIni);
            string tipoCfopF = Convert.ToString(tipoCfopFim);

            // The lower bound is added first because its position lines up with {0} in the command
            // text; the upper bound lines up with {1}.
            paramSql.Add(tipoCfopI);
            paramSql.Add(tipoCfopF);

            string comandoSql = @" SELECT * from cfop where cfop.cfo_cfop >= cast({0} as text) AND cfop.cfo_cfop <= cast({1} as text)";

            return _repCfop.ComandoSql(comandoSql, paramSql);
        }

        /// <summary>
        /// Picks one fixed list of CFOP codes from the operation type and the two state codes, then
        /// runs it as literal SQL. The states are compared with ordinal, case-sensitive string
        /// equality, so "sp" and "SP" count as different states and two nulls count as equal.
        /// </summary>
        public IQueryable<Cfop> ListarCFOPDevolucao(string ufDest, string ufOrigem, int tipoOperacao)
        {
            RepositoryBase<Cfop> _repCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
            List<object> paramSql = new List<object>();

            string comandoSql = "";

            // Only 0 selects the sale lists; any other value, including negatives, falls to the
            // purchase branch.
            if (tipoOperacao == 0) // VENDA
            {
                // For example, ufDest "SP", ufOrigem "SP" and tipoOperacao 0 return the list
                // below, whose codes all start with 5.
                if (ufDest == ufOrigem)// Intraestadual
                {
                    //CFOPs internos
                    comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('5201','5202','5208','5209','5210','5410','5411','5412','5413','5503'," +
                        @"'5553','5555','5556','5660','5661','5662','5918','5919','5921')";
                    return _repCfop.ComandoSql(comandoSql);
                }
                else
                {
                    if (ufDest != ufOrigem)// Interestadual
                    {
                        // Export is decided by ufDest alone matching the exact text "EX"; ufOrigem
                        // plays no part in this test.
                        if (ufDest == "EX") // Exportação
                        {
                            //CFOPs para exportação
                            comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('7202','7210','7211','7553','7556')";
                            return _repCfop.ComandoSql(comandoSql);
                        }
                        else
                        {
                            //CFOPs para fora do uf
                            comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('6201','6202','6208','6209','6210','6410','6411','6412','6413','6503'," +
                                @"'6553','6555','6556','6660','6661','6662','6918','6919','6921')";
                            return _repCfop.ComandoSql(comandoSql);
                        }
                    }
                }
            }
            else //COMPRA
            {
                if (ufDest == ufOrigem)// Intraestadual
                {
                    //CFOPs internos
                    comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('1201','1202','1203','1204','1208','1209','1410','1411','1503','1504'," +
                        @"'1505','1506','1553','1660','1661','1662','1918','1919')";
                    return _repCfop.ComandoSql(comandoSql);
                }
                else
                {
                    if (ufDest != ufOrigem)// Interestadual
                    {
                        // The same exact "EX" test on ufDest selects the list whose codes start
                        // with 3 in the purchase branch.
                        if (ufDest == "EX") // Exportação
                        {
                            //CFOPs para exportação
                            comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('3201','3202','3211','3503','3553')";
                            return _repCfop.ComandoSql(comandoSql);
                        }
                        else
                        {
                            //CFOPs para fora do uf
                            comandoSql = @" SELECT * from cfop where cfop.cfo_cfop in('2201','2202','2203','2204','2208','2209','2410','2411','2503','2504'," +
                                @"'2505','2506','2553','2660','2661','2662','2918','2919')";
                            return _repCfop.ComandoSql(comandoSql);
                        }
                    }
                }
            }

            comandoSql = @" SELECT * from cfop";
            return _repCfop.ComandoSql(comandoSql);
        }
        /// <summary>
        /// Each TipoCfop case filters on its own boolean flag column. A non-empty filtro adds an
        /// exact equality test on cfo_cfop, unlike the substring search in ListarTodos. So "510"
        /// finds nothing, while "5102" finds that code only if its flag is true. A TipoCfop value
        /// with no case leaves listaCfop null, and null is returned.
        /// </summary>
        public IQueryable<Cfop> ListarPorTipoCfop(TipoCfop tipoCfop, string filtro = null)
        {
            CfopRepository cfopRepository = new CfopRepository(new MelbeTroContext());
            IQueryable<Cfop> listaCfop = null;

            switch (tipoCfop)
            {
                case TipoCfop.Venda:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_venda == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_venda == true);
                    break;

                case TipoCfop.Compra:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_compra == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_compra == true);
                    break;

                case TipoCfop.DevolucaoVenda:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_devolucaovenda == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_devolucaovenda == true);
                    break;

                case TipoCfop.DevolucaoCompra:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_devolucaocompra == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_devolucaocompra == true);
                    break;

                case TipoCfop.TransferenciaSaida:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_transferenciasaida == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_transferenciasaida == true);
                    break;

                case TipoCfop.TransferenciaEntrada:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_transferenciaentrada == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_transferenciaentrada == true);
                    break;

                case TipoCfop.Outros:
                    if (!string.IsNullOrEmpty(filtro))
                        listaCfop = cfopRepository.Consultar(c => c.cfo_outros == true && c.cfo_cfop == filtro);
                    else
                        listaCfop = cfopRepository.Consultar(c => c.cfo_outros == true);
                    break;
            }

            return listaCfop;
        }

        /// <summary>
        /// Looks up one CFOP through the repository's Buscar by exact equality on cfo_cfop, with no
        /// case folding or trimming of the argument.
        /// </summary>
        public Cfop BuscaCfop( string cfop )
        {
            CfopRepository cfopRepository = new CfopRepository(new MelbeTroContext());
            RepositoryBase<Cfop> _repCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
            return cfopRepository.Buscar(cf => cf.cfo_cfop == cfop);
        }
    }
}
