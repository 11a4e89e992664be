/*
 * Manages received electronic invoice records (NfeDestinada) for a local. It lists them through a
 * raw SQL query built from optional filters, counts them, deletes one by access key, sends a
 * recipient manifestation, and inserts a new record built from an nfeProc. Manifestar and
 * IncluirNotaDestinada hand their service calls to NfeAppService. Most methods open their own
 * MelbeTroContext; only IncluirNotaDestinada uses the context held by the instance.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MelbeTro.Application
{
    public class NfeDestinadaAppService : INfeDestinadaAppService
    {
        /// <summary>
        /// Only IncluirNotaDestinada uses this context, and it also passes it on to NfeAppService;
        /// the other methods ignore it.
        /// </summary>
        private MelbeTroContext _contexto;
        public NfeDestinadaAppService(MelbeTroContext contexto = null)
        {
            // When no context is passed in, a new one is created, so the field is never null.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Returns the local's notes in the environment set in its NF-e configuration that have no
        /// NotaFiscal with the same local, number and key. It throws when that configuration is
        /// missing.
        /// </summary>
        public IQueryable<NfeDestinada> Listar(long codigoLocal, string filtro = null, DateTime? dataEmissao = null, DateTime? dataMaxEmissao = null, string tipoNf = null, string situacaoNf = null)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            NfeDestinadaRepository _repositorio = new NfeDestinadaRepository(ctx);

            LocalConfigNFe _configuracaoNfe = new LocalConfigNFeRepository(ctx).Buscar(l => l.loc_id == codigoLocal);
            if (_configuracaoNfe == null)
            {
                throw new Exception("Você ainda não definiu suas configurações de emissão para NF-e!");
            }

            // Placeholders are bound by their position in this list, so {0} and {1} must come
            // first; the filter adds {2} and {3}, and the date placeholders take their index from
            // the list count.
            List<Object> parametros = new List<Object> { codigoLocal, _configuracaoNfe.lcn_ambienteemissao };
            string sql = "SELECT * FROM NfeDestinada WHERE loc_id = {0} AND nfd_ambienteemissao = {1} AND NOT EXISTS(SELECT 1 FROM NotaFiscal WHERE(NfeDestinada.loc_id = NotaFiscal.loc_id  AND NfeDestinada.nfd_numeronf = NotaFiscal.ntf_numero AND NotaFiscal.ntf_chavenfe = NfeDestinada.nfd_chavenfe)) ";
            if (!String.IsNullOrEmpty(filtro))
            {
                // {2} holds the filter's digits plus "%", or "" when it has none; {3} wraps the
                // whole filter in "%". For example "NF 123" gives "123%" and "%NF 123%". The SQL
                // compares the number to '0' when {2} is empty, and otherwise to the digits with
                // "%" removed, cut to 37 characters.
                parametros.Add(!String.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");
                sql += " and (cast(nfd_numeronf as varchar(50)) ilike case when {2} = '' then '0' else substring(replace({2},'%',''),1,37) end or nfd_chavenfe ilike {2} OR nfd_nomeemissor ilike {3} OR nfd_cpfcnpjemissor ilike {2})";
            }
            if (dataEmissao.HasValue && dataMaxEmissao.HasValue)
            {
                parametros.Add(Convert.ToDateTime(dataEmissao));
                // The index is count minus one after each Add. Without a filter the bounds are {2}
                // and {3}; with one they are {4} and {5}. BETWEEN includes both ends.
                sql += " AND nfd_datahoraemissao BETWEEN {" + (parametros.Count() - 1) + "}";
                parametros.Add(Convert.ToDateTime(dataMaxEmissao));
                sql += " AND {" + (parametros.Count() - 1) + "}";
            }
            else if (dataEmissao.HasValue)
            {
                parametros.Add(Convert.ToDateTime(dataEmissao));
                sql += " AND nfd_datahoraemissao >= {" + (parametros.Count() - 1) + "}";
            }
            else if (dataMaxEmissao.HasValue)
            {
                parametros.Add(Convert.ToDateTime(dataMaxEmissao));
                sql += " AND nfd_datahoraemissao <= {" + (parametros.Count() - 1) + "}";
            }

            if (!String.IsNullOrEmpty(tipoNf))
            {
                string ids = null;
                foreach (string i in tipoNf.Split(','))
                {
                    if (!String.IsNullOrEmpty(ids))
                    {
                        ids += ",";
                    }
                    // Each comma-separated item is reduced to its digits and joined into the IN
                    // list, so " 1, 55" becomes "1,55". The values are written into the SQL text,
                    // not bound as parameters.
                    ids += i.RetornaNumeros();
                }
                sql += " AND nfd_tipodocumento in (" + ids + ")";
            }

            if (!String.IsNullOrEmpty(situacaoNf))
            {
                string situacoes = null;
                foreach (string i in situacaoNf.Split(','))
                {
                    if (!String.IsNullOrEmpty(situacoes))
                    {
                        situacoes += ",";
                    }
                    situacoes += i.RetornaNumeros();
                }
                sql += " AND nfd_situacaonfe in (" + situacoes + ")";
            }

            // Newest emission first.
            sql += " ORDER BY nfd_datahoraemissao DESC";

            return _repositorio.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Counts every row for the local, with no environment filter, and returns it with the
        /// local's formatted CNPJ.
        /// </summary>
        public TotalNFeDestinadaDTO QuantidadeNotas(long codigoLocal)
        {
            var repository = new NfeDestinadaRepository(new MelbeTroContext());
            var localRep = new LocalRepository(new MelbeTroContext());
            Local _local = localRep.BuscarPorId(codigoLocal);
            TotalNFeDestinadaDTO total = new TotalNFeDestinadaDTO();
            total.QuantidadeNotas = repository.Consultar(n => n.loc_id == codigoLocal).Count();
            total.CNPJ = _local.loc_cnpj.RetornaCnpjFormatado();
            localRep.Dispose();
            return total;
        }

        /// <summary>
        /// Matches by key only, so it does not check which local the note belongs to.
        /// </summary>
        public void ExcluirNotaDestinada(string chave)
        {
            var repository = new NfeDestinadaRepository(new MelbeTroContext());
            NfeDestinada nota = repository.Buscar(rc => rc.nfd_chavenfe == chave);
            repository.Deletar(nota);
            repository.Commit();
        }

        /// <summary>
        /// Empty justification is turned into null before the call. The cast expects ManifestarNFe
        /// to return a retEnvEvento.
        /// </summary>
        public object Manifestar(long codigoLocal, TipoManifesto tipoManifesto, string chaveNFe, string justificativa)
        {
            var repository = new NfeDestinadaRepository(new MelbeTroContext());

            NfeDestinada notaDestinada = repository.Buscar(n => n.loc_id == codigoLocal && n.nfd_chavenfe == chaveNFe);
            if (notaDestinada == null)
            {
                throw new Exception("Registro de nota fiscal eletrônica não encontrado para este local.");
            }

            NfeAppService nfeAppService = new NfeAppService();
            if (String.IsNullOrEmpty(justificativa))
            {
                justificativa = null;
            }
            retEnvEvento retornoEvento = (retEnvEvento)nfeAppService.ManifestarNFe(codigoLocal, tipoManifesto, chaveNFe, justificativa);
            // 128 - Lote de Evento Processado
            if (retornoEvento.cStat == 128 && retornoEvento.retEvento[0].infEvento.cStat == 135)
            {
                // Stored only when the batch status is 128 and the first event status is 135.
                // Otherwise the record stays unchanged, but the response is still returned.
                notaDestinada.SetNfd_ManifestoDestinatario(tipoManifesto);
                repository.Editar(notaDestinada);
                repository.Commit();
            }

            return retornoEvento;
        }

        public NfeDestinada IncluirNotaDestinada(long codigoLocal, Domain.Entities.NFe.nfeProc _nfe)
        {
            NfeDestinadaRepository repositoryFiscal = new NfeDestinadaRepository(_contexto);
            NfeAppService nfeAppService = new NfeAppService(_contexto);
            // The access key is the digit part of infNFe.Id. Its current status is looked up
            // before the record is built.
            var retorno = nfeAppService.ConsultaEventosNfe(codigoLocal, _nfe.NFe.infNFe.Id.RetornaNumeros());
            SituacaoNfe situacaoNfe;
            // Status mapping: 100 is authorized, 110 is denied, 101 and 151 are cancelled. Any
            // other code falls to the enum's default value.
            switch (retorno.Retorno.cStat)
            {
                case 100:
                    situacaoNfe = SituacaoNfe.Autorizada;
                    break;
                case 110:
                    situacaoNfe = SituacaoNfe.DenegadaUso;
                    break;
                case 101:
                case 151:
                    situacaoNfe = SituacaoNfe.Cancelada;
                    break;
                default:
                    situacaoNfe = default(SituacaoNfe);
                    break;
            }

            string CNPJCPF = "";
            // Uses the emitter's CNPJ when it is present, otherwise its CPF.
            if (_nfe.NFe.infNFe.emit.CNPJ != null)
            {
                CNPJCPF = _nfe.NFe.infNFe.emit.CNPJ;
            }
            else
            {
                CNPJCPF = _nfe.NFe.infNFe.emit.CPF;
            }
            NfeDestinada newNfeDestinada = new NfeDestinada(_nfe.NFe.infNFe.Id.RetornaNumeros(), codigoLocal, _nfe.NFe.infNFe.ide.nNF, _nfe.NFe.infNFe.ide.serie, (int)_nfe.NFe.infNFe.ide.mod, CNPJCPF, _nfe.NFe.infNFe.emit.xFant, _nfe.protNFe.infProt.dhRecbto, _nfe.NFe.infNFe.ide.tpNF, _nfe.NFe.infNFe.total.ICMSTot.vNF, Convert.ToDateTime(_nfe.NFe.infNFe.ide.dhEmi), _nfe.protNFe.infProt.nProt, situacaoNfe, _nfe.NFe.infNFe.ide.tpAmb);
            repositoryFiscal.Inserir(newNfeDestinada);
            // Saves through the shared context, so the inserted entity is returned after it has
            // been persisted.
            repositoryFiscal.Salvar();

            return newNfeDestinada;
        }
    }
}
