/*
 * Lists customer and supplier advances for a date range as JSON, and reverses the advance tied to
 * an invoice. ListarAntecipacoes builds a SQLite query by string concatenation, escaping each text
 * value with TextoHelper.SafeSqlLiteral. It runs the query through RepositorioBase.ComandoSql and
 * serializes the rows. EstornaAntecipacaoClienteFornecedor saves the advance as reversed, then
 * asks AntecipacaoMovimentoAppService to reverse the movements for the same invoice id, and
 * reports any exception as false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class AntecipacaoClienteFornecedorAppService
    {
        public string ListarAntecipacoes(int valePresente, string dataInicial = null, string dataFinal = null, string filtro = null)
        {
            // An empty or null date defaults to today. The WHERE clause compares it as text
            // against strftime('%Y-%m-%d'), so whatever RetornaDataInvertida returns must sort in
            // that year-month-day form.
            if (string.IsNullOrEmpty(dataInicial))
            {
                dataInicial = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());
            }
            if (string.IsNullOrEmpty(dataFinal))
            {
                dataFinal = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());
            }

                // totalmovimentosaida sums the non-reversed movements of each advance, and
                // coalesce yields 0 when there are none. The left join keeps advances with no
                // client, leaving pes_nome null.
                string query = @"SELECT DISTINCT ac.Id, 
                                ac.acf_valor, 
                                ac.acf_nomepresenteado, 
                                ac.acf_datalancamento,
                                ac.acf_codigovalepresente,
                                ac.acf_valepresente,
                                ac.ntf_id,
                                ac.pes_id,
                                ac.acf_estornado,
                                ac.acf_valor as totalmovimentoentrada,
                                (select coalesce(sum(antecipacaomovimento.anm_valor),0) from antecipacaomovimento where antecipacaomovimento.acf_id = ac.acf_id and antecipacaomovimento.anm_estornado = 0) as totalmovimentosaida,
                                Cliente.pes_nome" +
                            @" FROM AntecipacaoClienteFornecedor ac
                           left join Cliente on(Cliente.pes_id = ac.pes_id)
                           WHERE strftime('%Y-%m-%d', ac.acf_datalancamento) between '" + TextoHelper.SafeSqlLiteral(dataInicial) + "' and '" + TextoHelper.SafeSqlLiteral(dataFinal) + "'" +
                           @"
                           and ac.acf_valepresente = " + valePresente;

            // The filter matches the gift recipient's name when valePresente is 1 and the client's
            // name for any other value. For example, with valePresente 0 and filtro "Ana" the
            // query gains Cliente.pes_nome like '%Ana%'.
            if (!string.IsNullOrEmpty(filtro))
            {
                if (valePresente == 1)
                {
                    query += " and ac.acf_nomepresenteado like '%" + TextoHelper.SafeSqlLiteral(filtro) + "%'";
                }
                else
                {
                    query += " and Cliente.pes_nome like '%" + TextoHelper.SafeSqlLiteral(filtro) + "%'";
                }
            }

            // Newest entries come first.
            query += " order by ac.acf_datalancamento desc";


            List<ListaAntecipacaoClienteFornecedorPdvDTO> lstAntecipacaoClienteFornecedor = new List<ListaAntecipacaoClienteFornecedorPdvDTO>();
            RepositorioBase<ListaAntecipacaoClienteFornecedorPdvDTO> dataRepositorio = new RepositorioBase<ListaAntecipacaoClienteFornecedorPdvDTO>(new BancoDados());

            lstAntecipacaoClienteFornecedor = dataRepositorio.ComandoSql(query).ToList();

            RetornoPaginacao<ListaAntecipacaoClienteFornecedorPdvDTO> retorno = new RetornoPaginacao<ListaAntecipacaoClienteFornecedorPdvDTO>();

            retorno.dados = lstAntecipacaoClienteFornecedor;
            retorno.total = lstAntecipacaoClienteFornecedor.Count();


            // The row list is serialized as a JSON array.
            return JsonConvert.SerializeObject(lstAntecipacaoClienteFornecedor);

        }

        /// <summary>
        /// This is iTextSharp's Times Roman font-family constant, held as a field of the partial
        /// class.
        /// </summary>
        private int FonteVale = iTextSharp.text.Font.TIMES_ROMAN;

        private ControleDocumentoEletronicoAppService _ctrlDocFiscalAppService = new ControleDocumentoEletronicoAppService();

        public bool EstornaAntecipacaoClienteFornecedor(long idNotaFiscal)
        {
            try
            {
                RepositorioBase<AntecipacaoClienteFornecedor> repositorio = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

                // First() throws when no advance has this invoice id, and the catch turns that
                // into false. When several advances share the id, only the first one returned is
                // changed.
                var antecipacaoClienteFornecedor = repositorio.Consultar<AntecipacaoClienteFornecedor>(ant => ant.ntf_id == idNotaFiscal).First();

                if (antecipacaoClienteFornecedor != null)
                {
                    antecipacaoClienteFornecedor.acf_estornado = true;

                    // The advance is saved before its movements are reversed. If the movement step
                    // throws, the advance stays marked reversed and the method still returns
                    // false.
                    repositorio.Editar(antecipacaoClienteFornecedor);

                    AntecipacaoMovimentoAppService antecipacaoMovimentoAppService = new AntecipacaoMovimentoAppService();
                    antecipacaoMovimentoAppService.EstornarMovimentoAntecipacao(idNotaFiscal);
                }


                return true;
            }
            catch (Exception)
            {
                // Every exception is swallowed here, so the caller learns only that the reversal
                // did not complete.
                return false;
            }


        }
    }
}
