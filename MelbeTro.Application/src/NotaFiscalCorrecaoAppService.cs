/*
 * Builds lists of correction-letter events (type CartaCorrecao) for electronic invoices, matched
 * to invoices by access key. ListarCorrecao reads the events for one key through the repository.
 * ListarCartasCorrecaoNotas runs raw SQL over the invoices of one location, then one event query
 * per invoice, and groups the letters under each invoice. TotalRegistros returns a single count
 * over the same event/invoice join. No state is shared between calls: each method opens its own
 * MelbeTroContext, so they can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
namespace MelbeTro.Application
{
    public class NotaFiscalCorrecaoAppService : INotaFiscalCorrecaoAppService
    {
        /// <summary>
        /// Returns an empty list when the key has no correction events; rows keep the order the
        /// repository returns.
        /// </summary>
        public List<ListaCorrecaoNotaFiscalDTO> ListarCorrecao(string chaveNfe)
        {
            var ctx = new MelbeTroContext();
            var EventosNfeRepository = new EventosNfeRepository(ctx);
            // The enum is cast to int because evt_tipoevento is stored as an integer, so only
            // correction-letter events for this exact key are kept.
            var listaNotaFiscalCorrecao = EventosNfeRepository.Consultar(x => x.evt_chavenfe == chaveNfe && x.evt_tipoevento == (int)Domain.Enuns.TipoRecepcaoEvento.CartaCorrecao).ToList();

            var listaRetorno = new List<ListaCorrecaoNotaFiscalDTO>();
            foreach (var item in listaNotaFiscalCorrecao)
            {
                var reg = new ListaCorrecaoNotaFiscalDTO();
                {
                    reg.evt_tipoevento = item.evt_tipoevento;
                    reg.evt_texto = item.evt_texto;
                    reg.evt_sequencia = item.evt_sequencia;
                    reg.evt_protocolo = item.evt_protocolo;
                    reg.evt_id = item.evt_id;
                    reg.evt_dataprocessamento = item.evt_dataprocessamento;
                    reg.evt_dataEnvio = item.evt_dataenvio;
                    reg.evt_chavenfe = item.evt_chavenfe;
                }
                listaRetorno.Add(reg);
            }

            return listaRetorno;
        }

        /// <summary>
        /// Reads the invoices of location codigoLocal, attaches each invoice's correction letters,
        /// and returns only invoices that have at least one letter.
        /// </summary>
        public IQueryable<CorrecaoNotaFiscalDTO> ListarCartasCorrecaoNotas(long codigoLocal, int? pagina = null, int? nroRegistros = null, string ordem = null,  string filtro = null)
        {
            var ctx = new MelbeTroContext();
            var _EventosNfeRepository = new EventosNfeRepository(ctx);
            var _NotaFiscalRepository = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());
            
            var listaRetorno = new List<CorrecaoNotaFiscalDTO>();
            var listaParametros = new List<object>();
            // Positional parameter {0} holds the filter wrapped in wildcards, e.g. "abc" becomes
            // "%abc%". A null filter gives "%%".
            listaParametros.Add("%" + filtro + "%");
            string strChaveNFe = null;
            var comandoSql = @"select notafiscal.ntf_id, notafiscal.ntf_chavenfe, notafiscal.ntf_nomedest, notafiscal.ntf_numero, notafiscal.ntf_serie,
                notafiscal.ntf_modelo, notafiscal.ntf_cnpjcpfdest, 
                notafiscal.ntf_dataemissao, notafiscal.ntf_tiponota, SerieFiscal.ser_serie, ModeloDocfiscal.mdf_descricao, 
                (select sum ((((coalesce(NotaFiscalItem.nfi_valorunitario,0) * coalesce(NotaFiscalItem.nfi_qtde,0)) + coalesce(NotaFiscalItem.nfi_valorfrete,0) + 
                coalesce(NotaFiscalItem.nfi_valorseguro, 0) + coalesce(NotaFiscalItem.nfi_valoroutros, 0) + coalesce(NfItemIcms.nig_valoricmsst, 0)) -
                coalesce(NotaFiscalItem.nfi_valordesconto, 0))) from NotaFiscalItem 
                left join NfItemIcms on (NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) 
                where NotaFiscalItem.ntf_id = NotaFiscal.ntf_id and
                NotaFiscalItem.nfi_compoevalornota = true) as valor_total
                from notafiscal 
                left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id)
                left join ModeloDocFiscal on(SerieFiscal.mdf_id = ModeloDocfiscal.mdf_id)
                where notafiscal.loc_id = " + codigoLocal.ToString();
            
            if (!string.IsNullOrEmpty(filtro))
            {
                // If the helper yields a non-empty string, the access key column is matched
                // against it. Otherwise the recipient name or the invoice number is matched
                // through placeholder {0}.
                strChaveNFe = TextoHelper.RetornaNumeros(filtro);
                if (!string.IsNullOrEmpty(strChaveNFe))
                {
                    comandoSql += " and notafiscal.ntf_chavenfe ilike " + "'%" + strChaveNFe + "%'";
                }
                else
                {
                    comandoSql += " and notafiscal.ntf_nomedest ilike '{0}' or cast(notafiscal.ntf_numero as varchar(8)) ilike '{0}'";  
                }             
            }
                                    
            var listaNFe = _NotaFiscalRepository.ComandoSql(comandoSql, listaParametros);          


            foreach (var item in listaNFe)
            {
                // Invoices without an access key cannot have events, so they are skipped.
                if (!string.IsNullOrEmpty(item.ntf_chavenfe))
                {
                    // Copies the shared list for each invoice, so {0} stays the filter and {1} is
                    // this invoice's key. Appending to the shared list would pile up keys across
                    // iterations.
                    var parametrosCorrecao = new List<object>(listaParametros);
                    parametrosCorrecao.Add(item.ntf_chavenfe);
                    var comandoSqlListaCorrecaoNfe = @"select eventosnfe.* from eventosnfe 
                     where eventosnfe.evt_tipoevento = " + (int)Domain.Enuns.TipoRecepcaoEvento.CartaCorrecao + 
                      " and eventosnfe.evt_chavenfe = {1}";
                    if (!string.IsNullOrEmpty(filtro))
                    {
                        strChaveNFe = TextoHelper.RetornaNumeros(filtro);
                        if (!string.IsNullOrEmpty(strChaveNFe))
                        {
                            // Here {0} is the wildcard-wrapped original filter, not the digit
                            // string, so the event key must also contain the filter text.
                            comandoSqlListaCorrecaoNfe += " and eventosnfe.evt_chavenfe ilike {0}";
                        }
                    }
                      // Descending sequence puts the most recent correction letter first in each
                      // invoice's list.
                      comandoSqlListaCorrecaoNfe += " order by eventosnfe.evt_sequencia desc";  

                    var regCorrecao = new CorrecaoNotaFiscalDTO();
                    {
                        regCorrecao.ntf_chavenfe = item.ntf_chavenfe;
                        regCorrecao.ntf_cpfcnpj = item.ntf_cnpjcpfdest;
                        regCorrecao.ntf_dataemissao = item.ntf_dataemissao;
                        regCorrecao.ntf_nomedest = item.ntf_nomedest;
                        regCorrecao.ntf_numero = item.ntf_numero;
                        regCorrecao.ntf_tiponota = item.tip_id;
                        // tip_id is cast to the TipoNota enum to fetch a display description, so
                        // its value must exist in that enum.
                        regCorrecao.tip_descricao = EnumHelper.retornaDescricao((Domain.Enuns.TipoNota)item.tip_id);
                        regCorrecao.ser_serie = item.ser_serie;
                        regCorrecao.valor_total = item.valor_total;
                        regCorrecao.mdf_descricao = item.ntf_modelo;
                        
                        foreach (var carta in _EventosNfeRepository.ComandoSql(comandoSqlListaCorrecaoNfe, parametrosCorrecao))
                        {
                            var reg = new ListaCorrecaoNotaFiscalDTO();
                            {
                                reg.evt_tipoevento = carta.evt_tipoevento;
                                reg.evt_texto = carta.evt_texto;
                                reg.evt_sequencia = carta.evt_sequencia;
                                reg.evt_protocolo = carta.evt_protocolo;
                                reg.evt_id = carta.evt_id;
                                reg.evt_dataprocessamento = carta.evt_dataprocessamento;
                                reg.evt_dataEnvio = carta.evt_dataenvio;
                                reg.evt_chavenfe = carta.evt_chavenfe;
                            }
                            regCorrecao.correcoes.Add(reg);
                        }                        
                        // An invoice is kept only if its query returned at least one letter, which
                        // keeps the list consistent with the per-invoice filter.
                        if (regCorrecao.correcoes.Count > 0)
                        {
                            listaRetorno.Add(regCorrecao);
                        }                        
                    }
                }
            }

            // The result is already built in memory, so further LINQ over this IQueryable runs on
            // the list and sends nothing to the database.
            return listaRetorno.AsQueryable();
        }

        /// <summary>
        /// Counts event rows whose access key matches an invoice of the given location. The
        /// location id is bound as {0} inside the join condition.
        /// </summary>
        public int TotalRegistros(int codigoLocal, string filtro = null)
        {
            var ctx = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            var listaParametros = new List<object>();
            listaParametros.Add(codigoLocal);
            var comandoSql = @"select count(eventosnfe.evt_chavenfe) as TotalRegistros
                           from eventosnfe
                           inner join notafiscal on(NotaFiscal.ntf_chavenfe = eventosnfe.evt_chavenfe and NotaFiscal.loc_id = {0})";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Parameter {1} is the filter's digit string plus "%", a prefix match (e.g. "3519"
                // gives "3519%"). When the filter yields no digits, it is an empty pattern.
                listaParametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                listaParametros.Add("%" + filtro + "%");

                comandoSql += @" where eventosnfe.evt_chavenfe ilike {1} ";
            }
            // A count query always returns one row, so First() reads the total directly.
            return ctx.ComandoSql(comandoSql, listaParametros).First().TotalRegistros;
        }
    }
}
