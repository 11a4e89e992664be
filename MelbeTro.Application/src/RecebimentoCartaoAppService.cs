/*
 * Manages RecebimentoCartao records: lookup, insert, edit, delete, reversal by invoice, raw-SQL
 * listings and counts, a per-bce_id summary for a ControleCaixa period, and the split of one card
 * payment into installment receipts linked to settled parcels. Most reads are scoped by loc_id.
 * ExcluirPorNota, Incluir, ListaResumoMovimentoCartao and RecebimentoParcelasCartao run on the
 * context given to the constructor. The other methods each open a fresh MelbeTroContext, so the
 * two groups never share one context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    /// <summary>
    /// Overrides DownloadDados from EntidadeDownloadAppService; the remaining public methods are
    /// the CRUD and reporting operations on RecebimentoCartao.
    /// </summary>
    public class RecebimentoCartaoAppService : EntidadeDownloadAppService, IRecebimentoCartaoAppService
    {
        /// <summary>
        /// Context shared by ExcluirPorNota, Incluir, ListaResumoMovimentoCartao and
        /// RecebimentoParcelasCartao; Buscar, DownloadDados, Editar, Excluir, both Listar overloads
        /// and TotalRegistros each build their own instead.
        /// </summary>
        private MelbeTroContext _contexto;
        public RecebimentoCartaoAppService(MelbeTroContext contexto = null)
        {
            // A null argument makes the service create its own context, so passing one lets the
            // shared-context methods run on the caller's context.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public RecebimentoCartao Buscar(long codigoLocal, long recebimentoCartaoId)
        {
            // Runs on a new context rather than _contexto, so the returned entity comes from a
            // context separate from the shared one.
            var recebimentoCartaoRepository = new RecebimentoCartaoRepository(new MelbeTroContext());
            // Filters on rcc_id, so the receipt with that id at the location is returned.
            return recebimentoCartaoRepository.Buscar(b => b.loc_id == codigoLocal && b.rcc_id == recebimentoCartaoId);
        }

        /// <summary>
        /// Produces the sync payload for a location from a Consultar query on loc_id alone.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RecebimentoCartaoRepository repository = new RecebimentoCartaoRepository(new MelbeTroContext());
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            retorno.dados = repository.Consultar(rc => rc.loc_id == codigoLocal);
            retorno.total = 1;
            return retorno;
        }

        public RecebimentoCartao Editar(long codigoLocal, RecebimentoCartao dados)
        {
            var repository = new RecebimentoCartaoRepository(new MelbeTroContext());

            // The lookup only confirms that a receipt with this rcc_id exists at the location; the
            // object passed to Editar is the caller's dados, not the loaded one.
            RecebimentoCartao recebimentoCartao = repository.Buscar(b => b.loc_id == codigoLocal && b.rcc_id == dados.rcc_id);
            if (recebimentoCartao == null)
            {
                throw new Exception("Registro não encontrado!");
            }
            // loc_id is forced to codigoLocal, so the saved row stays at the location that was
            // checked, whatever dados carried.
            dados.SetLoc_id(codigoLocal);
            recebimentoCartao = dados;
            repository.Editar(recebimentoCartao);
            repository.Commit();
            return recebimentoCartao;
        }

        public bool Excluir(long codigoLocal, long recebimentoCartaoId)
        {
            var repository = new RecebimentoCartaoRepository(new MelbeTroContext());

            RecebimentoCartao recebimentoCartao = repository.Buscar(b => b.loc_id == codigoLocal && b.rcc_id == recebimentoCartaoId);
            if (recebimentoCartao == null)
            {
                throw new Exception("Registro não encontrado!");
            }

            // The Parcelas navigation is loaded and then replaced with an empty list, so the
            // delete is issued with no Parcela objects attached to the receipt.
            repository.carregarDadosRelacionados(recebimentoCartao, "Parcelas");
            recebimentoCartao.Parcelas = new List<Parcela>();
            repository.Deletar(recebimentoCartao);
            repository.Commit();
            return true;
        }

        /// <summary>
        /// Reverses the card receipts of an invoice instead of deleting them: their
        /// RecebimentoCartaoParcela links are deleted and each receipt is kept with rcc_estornado
        /// set to true.
        /// </summary>
        public void ExcluirPorNota(long codigoNotaFiscal)
        {
            RecebimentoCartaoRepository rccRepo = new RecebimentoCartaoRepository(_contexto);

            // ToList runs the query once up front, so the loop's edits and saves happen after the
            // result set has been read.
            foreach (RecebimentoCartao recebimentoCartao in rccRepo.Consultar(rc => rc.ntf_id == codigoNotaFiscal).ToList())
            {
                RecebimentoCartaoParcelaRepository rccRepo2 = new RecebimentoCartaoParcelaRepository(_contexto);
                foreach (RecebimentoCartaoParcela recebimentoCartaoParcela in rccRepo2.Consultar(r => r.rcc_id == recebimentoCartao.rcc_id).ToList())
                {
                    rccRepo2.Deletar(recebimentoCartaoParcela);
                    // Each link deletion is committed on its own before the next one is processed.
                    rccRepo2.Commit();
                }
                recebimentoCartao.rcc_estornado = true;
                rccRepo.Editar(recebimentoCartao);
                rccRepo.Salvar();
            }
        }

        public RecebimentoCartao Incluir(long codigoLocal, RecebimentoCartao dados)
        {
            // Uses the shared context; loc_id is overwritten with codigoLocal before insert, and
            // the same dados object is returned after Salvar.
            RecebimentoCartaoRepository repository = new RecebimentoCartaoRepository(_contexto);

            dados.SetLoc_id(codigoLocal);
            repository.Inserir(dados);
            repository.Salvar();
            return dados;
        }

        public IQueryable<RecebimentoCartaoDTO> Listar(long codigoLocal, bool apenasAtivos = true)
        {
            RepositoryBase<RecebimentoCartaoDTO> repositoryBase = new RepositoryBase<RecebimentoCartaoDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);

            // Raw SQL whose {0} is the first entry of parametros; the inner joins drop receipts
            // without a matching BandeiraCartaoEmpresa or BandeiraCartao row and add bnd_id and
            // bnd_nome to each row.
            string Sql = @"select RecebimentoCartao.*, BandeiraCartao.bnd_id, BandeiraCartao.bnd_nome from RecebimentoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = RecebimentoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where RecebimentoCartao.loc_id = {0}";

            if (apenasAtivos)
            {
                // With apenasAtivos, only receipts whose BandeiraCartaoEmpresa has bce_ativo true
                // are listed.
                Sql += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            return repositoryBase.ComandoSql(Sql, parametros);
        }

        public IQueryable<RecebimentoCartaoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true)
        {
            RepositoryBase<RecebimentoCartaoDTO> repositoryBase = new RepositoryBase<RecebimentoCartaoDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);

            string Sql = @"select RecebimentoCartao.*, BandeiraCartao.bnd_id, BandeiraCartao.bnd_nome from RecebimentoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = RecebimentoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where RecebimentoCartao.loc_id = {0}";

            if (apenasAtivos)
            {
                Sql += " and BandeiraCartaoEmpresa.bce_ativo = true";
            }

            if (!String.IsNullOrEmpty(filtro))
            {
                // {1} is filtro wrapped in % for a case-insensitive contains match (ilike) on
                // bce_nomecredenciadora and bnd_nome. {2} is what TextoHelper.RetornaNumeros
                // returns for filtro followed by %, a prefix match on rcc_nsu, or an empty string
                // when that returns nothing. The order of the Add calls fixes these indexes.
                parametros.Add("%" + filtro + "%");
                parametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                Sql += @" AND (BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {1} or BandeiraCartao.bnd_nome ilike {1} or RecebimentoCartao.rcc_nsu ilike {2})";
            }

            if (!String.IsNullOrEmpty(ordem))
            {
                // ordem is a direction sign followed by a column: '+' gives ASC and any other
                // first character gives DESC, so "-rcc_valor" sorts by rcc_valor descending.
                string campoOrdem = ordem.Substring(1, ordem.Length - 1);
                // The column name is spliced into the SQL text, so only letters, digits,
                // underscore and dot pass. Anything else, or an ordem of a single character (which
                // leaves an empty name), leaves the query unordered and unpaged.
                if (Regex.IsMatch(campoOrdem, @"^[A-Za-z0-9_\.]+$"))
                {
                    Sql = Sql + " ORDER BY " + campoOrdem + " " + (ordem[0] == '+' ? "ASC" : "DESC");

                    if (pagina.HasValue && nroRegistros.HasValue)
                    {
                        // Paging is added only after ORDER BY, since OFFSET/FETCH follows it;
                        // pagina starts at 1, so pagina 3 with nroRegistros 20 skips 40 rows and
                        // takes the next 20.
                        Sql = Sql + " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + (nroRegistros) + " ROWS ONLY";
                    }
                }
            }

            return repositoryBase.ComandoSql(Sql, parametros);
        }

        /// <summary>
        /// Counts with the same joins and filter parameters as Listar but adds no bce_ativo
        /// condition, so receipts of inactive BandeiraCartaoEmpresa rows are counted too.
        /// </summary>
        public int TotalRegistros(long codigoLocal, string filtro = null)
        {
            RepositoryBase<NroRegistrosDTO> repositoryBase = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);

            string Sql = @"select count(RecebimentoCartao.rcc_id) as TotalRegistros from RecebimentoCartao
                            inner join BandeiraCartaoEmpresa on (BandeiraCartaoEmpresa.bce_id = RecebimentoCartao.bce_id)
                            inner join BandeiraCartao on (BandeiraCartao.bnd_id = BandeiraCartaoEmpresa.bnd_id)
                            where RecebimentoCartao.loc_id = {0}";

            if (!String.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                parametros.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                Sql += @" AND (BandeiraCartaoEmpresa.bce_nomecredenciadora ilike {1} or BandeiraCartao.bnd_nome ilike {1} or RecebimentoCartao.rcc_nsu ilike {2})";
            }

            // A count query returns exactly one row, so First reads the total.
            return repositoryBase.ComandoSql(Sql, parametros).First().TotalRegistros;
        }

        /// <summary>
        /// Builds one entry per bce_id and bnd_nome with receipts at the location in a
        /// ControleCaixa period, each holding the rcc_valor sums per payment form over the same
        /// period.
        /// </summary>
        public List<ResumoBandeiraCartaoDTO> ListaResumoMovimentoCartao(long codigoLocalId, long controleCaixaId)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocalId);

            ControleCaixaRepository ccxRepository = new ControleCaixaRepository(_contexto);
            ControleCaixa controleCaixa = ccxRepository.BuscarPorId(controleCaixaId);
            // The period runs from ctx_datahoraabertura to ctx_datahorafechamento, or to the
            // current time while the ControleCaixa is still open; SQL between includes both ends.
            DateTime dataFimSqlTemp = (controleCaixa.ctx_datahorafechamento == null) ? DateTime.Now : controleCaixa.ctx_datahorafechamento.Value;
            parametros.Add(controleCaixa.ctx_datahoraabertura);
            parametros.Add(dataFimSqlTemp);
            RepositoryBase<ResumoBandeiraCartaoDTO> baseResumoBandeiraCartao = new RepositoryBase<ResumoBandeiraCartaoDTO>(_contexto);
            RepositoryBase<ResumoRecebimentoCartaoDTO> baseResumoRecebimentoCartao = new RepositoryBase<ResumoRecebimentoCartaoDTO>(_contexto);

            string sqlBandeiraCartao = @"select RecebimentoCartao.bce_id, BandeiraCartao.bnd_nome
                            from RecebimentoCartao
                            inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)
                            inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)
                            where RecebimentoCartao.loc_id = {0} and RecebimentoCartao.rcc_datalancamento between {1} and {2}
                            group by RecebimentoCartao.bce_id,BandeiraCartao.bnd_nome";

            List<ResumoBandeiraCartaoDTO> parcelamentosCartao = baseResumoBandeiraCartao.ComandoSql(sqlBandeiraCartao, parametros).ToList();

            foreach (ResumoBandeiraCartaoDTO parcelaBandeira in parcelamentosCartao)
            {
                // A fresh copy per group keeps {0} to {2} shared and puts this bce_id at index 3.
                // Appending to parametros itself would push later ids to index 4 and beyond, while
                // {3} kept reading the first one.
                List<object> parametrosRecebimentos = new List<object>(parametros);
                parametrosRecebimentos.Add(parcelaBandeira.bce_id);

                // This query is narrowed by location, the bce_id and the period.
                string sqlRecebimentos = @"select RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao,
                                           sum(RecebimentoCartao.rcc_valor) as rcc_valor
                                           from RecebimentoCartao
                                           inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)
                                           where RecebimentoCartao.loc_id = {0} and RecebimentoCartao.bce_id = {3}" +
                " and RecebimentoCartao.rcc_datalancamento between {1} and {2}  group by RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao";
                parcelaBandeira.recebimentos = baseResumoRecebimentoCartao.ComandoSql(sqlRecebimentos, parametrosRecebimentos).ToList();
            }

            return parcelamentosCartao;
        }

        /// <summary>
        /// Splits one card payment into installment receipts and links each installment to every
        /// settled parcel in listParcelas, saving each row as it is created on the shared context.
        /// </summary>
        public void RecebimentoParcelasCartao(long codigoLocal, FormasPgto pagto, List<ParcelasQuitadas> listParcelas)
        {
            BandeiraCartaoEmpresaRepository bceRep = new BandeiraCartaoEmpresaRepository(_contexto);
            ParcelamentoRepository cpgRep = new ParcelamentoRepository(_contexto);
            FormaPagamentoRepository fpgRep = new FormaPagamentoRepository(_contexto);
            RecebimentoCartaoRepository rccRepo = new RecebimentoCartaoRepository(_contexto);
            RecebimentoCartaoParcelaRepository rccRepo2 = new RecebimentoCartaoParcelaRepository(_contexto);

            FormaPagamento mFormaPagamento = fpgRep.BuscarPorId(pagto.fpg_id);

            // The installment count is the number of Parcelamento rows with pagto.cpg_id; when
            // none match, the decimal division below throws DivideByZeroException.
            int mQtdparcela = cpgRep.Consultar(c => c.cpg_id == pagto.cpg_id).Count();
            BandeiraCartaoEmpresa bceMCE = bceRep.BuscarPorId(pagto.bce_id.Value);
            int mDias = bceMCE.bce_nrodiasrecebimentodebito;
            // An fpg_tipopagamento of 3 switches the delay from bce_nrodiasrecebimentodebito to
            // bce_nrodiasrecebimentocredito.
            if (mFormaPagamento.fpg_tipopagamento == 3)
            {
                mDias = bceMCE.bce_nrodiasrecebimentocredito;
            }
            // mDiasIntervalo keeps the base delay, and installment i falls due i times it from
            // now: a delay of 30 gives 30, 60 and 90 days for three installments.
            int mDiasIntervalo = mDias;

            decimal mValorParcela = ValorHelper.Arredondar(pagto.valorFormaPgto / mQtdparcela, 2);
            decimal mSomaValor = 0;

            for (int i = 1; i <= mQtdparcela; i++)
            {
                // The last installment takes whatever is left of the total, so the installments
                // add up to valorFormaPgto exactly; if Arredondar gives 33.33 for 100/3, the
                // values are 33.33, 33.33 and 33.34.
                if (i == mQtdparcela)
                {
                    mValorParcela = pagto.valorFormaPgto - mSomaValor;
                }
                mSomaValor += mValorParcela;

                DateTime mData = DateTime.Now.AddDays(mDias);

                RecebimentoCartao mRecebimentoCartao = new RecebimentoCartao(codigoLocal, default(long?), bceMCE.bce_id, i, mValorParcela, pagto.rcc_nsu,
                     mData, false, default(long?), pagto.fpg_id, pagto.cpg_id, null, null, false);

                // The receipt is saved before its links are built, because each link reads its
                // rcc_id.
                rccRepo.Inserir(mRecebimentoCartao);
                rccRepo.Salvar();
                mDias = mDias + mDiasIntervalo;

                foreach (ParcelasQuitadas Listpagto in listParcelas)
                {
                    // Each settled parcel gets a share of this installment in proportion to its
                    // valorPagoRecebido within the total: an installment of 50 on a 100 payment
                    // gives a parcel paid 30 a share of 15. Shares are rounded one by one, with no
                    // remainder correction.
                    decimal mResult = ValorHelper.Arredondar(mValorParcela * Listpagto.valorPagoRecebido / pagto.valorFormaPgto, 2);
                    RecebimentoCartaoParcela mRecebimentoCartaoParcela = new RecebimentoCartaoParcela(mRecebimentoCartao.rcc_id, Listpagto.prc_id, mResult, 0, 0, 0, default(long?));
                    rccRepo2.Inserir(mRecebimentoCartaoParcela);
                    rccRepo2.Salvar();
                }
            }
        }
    }
}
