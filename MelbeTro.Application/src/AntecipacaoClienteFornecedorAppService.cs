/*
 * Records customer and supplier advances and gift vouchers, and posts how each was paid into
 * current-account entries, cheques, receivables with installments or card receipts. It tracks how
 * much of each advance has been used through movement rows, lists and counts advances with raw
 * SQL, reverses them, and renders PDF receipts with a Code 128 barcode. The balance is the value
 * minus the sum of non-reversed movements, computed either in C# or by the database function
 * F_ValorPagoAntecipacao. Write paths run through the context given to the constructor, so a
 * caller's unit of work can wrap them, while most queries and reversals open their own contexts
 * and commit on their own. Voucher codes are assigned after the first save because they embed the
 * generated acf_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.UoW;
using MelbeTro.Data.Context;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    /// <summary>
    /// DownloadDados overrides the base class's sync download; the rest serves the advance and gift
    /// voucher interface.
    /// </summary>
    public class AntecipacaoClienteFornecedorAppService : EntidadeDownloadAppService, Domain.Interfaces.Application.IAntecipacaoClienteFornecedorAppService
    {
        /// <summary>
        /// Both repositories are built once per instance, each on a fresh context of its own rather
        /// than _contexto. repositorioAntecipacao serves the two receipt builders and
        /// repositorioAntecipacaoMovimento serves the balance lookup, so those reads run on a
        /// different context from the write methods.
        /// </summary>
        AntecipacaoClienteFornecedorRepository repositorioAntecipacao = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());
        AntecipacaoMovimentoRepository repositorioAntecipacaoMovimento = new AntecipacaoMovimentoRepository(new MelbeTroContext());
        /// <summary>
        /// Each receipt builder replaces this document before using it, so two receipts built at
        /// the same time on one instance would share it.
        /// </summary>
        private iTextSharp.text.Document DocumentoPdf;

        /// <summary>
        /// Font family and style constants from iTextSharp. Each Paragraph font is built by
        /// combining them with a point size.
        /// </summary>
        private int FonteVale = iTextSharp.text.Font.HELVETICA;
        private int TextoNegrito = iTextSharp.text.Font.BOLD;
        private int TextoRegular = iTextSharp.text.Font.NORMAL;
        /// <summary>
        /// The write paths share this context. When a caller passes its unit of work's context, the
        /// inserts made here go through that caller's context.
        /// </summary>
        private MelbeTroContext _contexto;

        public AntecipacaoClienteFornecedorAppService(MelbeTroContext contexto = null)
        {
            // With no argument a new context is created, so the service also works on its own.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public AntecipacaoClienteFornecedor IncluirAntecipacao(int codigoEmpresa, Domain.DTO.API.AntecipacaoClienteFornecedor antecipacao)
        {
            // The repository is bound to the shared context, so the insert and the later code
            // update go through the same context as the caller's other work.
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
#pragma warning disable CS0618
            // The arguments are, in order: company, local, person, entry/exit type, launch date,
            // validity (none), note, gift flag false, code, value, payment method and condition,
            // two unset links, and observation. This call and the later ones in the file sit under
            // the suppression of the obsolete-member warning.
            AntecipacaoClienteFornecedor antecipa = new AntecipacaoClienteFornecedor(codigoEmpresa,
                                                                      antecipacao.loc_id,
                                                                      antecipacao.pes_id,
                                                                      (int)antecipacao.acf_entradasaida,
                                                                      antecipacao.acf_datalancamento,
                                                                      null,
                                                                      antecipacao.ntf_id,
                                                                      false,
                                                                      antecipacao.acf_codigovalepresente,
                                                                      antecipacao.acf_valor,
                                                                      antecipacao.fpg_id,
                                                                      antecipacao.cpg_id,
                                                                      null,
                                                                      null,
                                                                      antecipacao.acf_observacao);


            // The insert is saved first so that the database assigns acf_id, which the generated
            // voucher code embeds.
            repAntecipacao.Inserir(antecipa);
            repAntecipacao.Salvar();

            // A code is generated only when the request brought none. It is the company id padded
            // to eight digits, followed by acf_id, loc_id and pes_id with no separator. For
            // example, company 12, acf_id 345, local 1 and person 67 give 00000012345167.
            if (antecipacao.acf_codigovalepresente == null)
            {
                antecipa.SetAcf_CodigoValePresente(codigoEmpresa.ToString().PadLeft(8, '0') + antecipa.acf_id.ToString() + antecipacao.loc_id.ToString() + antecipacao.pes_id.ToString());
            }

            // The second save runs every time, even when the code came with the request and
            // nothing changed.
            repAntecipacao.Editar(antecipa);
            repAntecipacao.Salvar();
            return antecipa;
        }

        /// <summary>
        /// Lists a person's open advances that are not gift vouchers and not reversed. The filter
        /// is on pes_id, and the DTO list is wrapped with AsQueryable, so any further query
        /// operators run in memory rather than in the database.
        /// </summary>
        public IQueryable<AntecipacaoClienteFornecedorDTO> ListarAntecipacao(int codigoEmpresa, long? CodigoLocal, long codigoPessoa)
        {
            // Two separate contexts are used: one reads the advances and the other sums their
            // movements.
            AntecipacaoMovimentoRepository repMovimento = new AntecipacaoMovimentoRepository(new MelbeTroContext());
            AntecipacaoClienteFornecedorRepository repAntecipa = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());

            // The list is loaded fully before the loop, so the movement queries below run one
            // after another, one per advance.
            List<AntecipacaoClienteFornecedor> getantecipa = repAntecipa.Consultar(ant => ant.pes_id == codigoPessoa &&
                                                                       ant.acf_valepresente == false &&
                                                                       ant.acf_estornado == false).ToList();

            List<AntecipacaoClienteFornecedorDTO> antecipacoes = new List<AntecipacaoClienteFornecedorDTO>();

            foreach (var antecipa in getantecipa)
            {
                AntecipacaoClienteFornecedorDTO dto = new AntecipacaoClienteFornecedorDTO();


                dto.acf_id = antecipa.acf_id;
                dto.ntf_id = antecipa.ntf_id;
                dto.pes_id = antecipa.pes_id;
                dto.acf_datalancamento = antecipa.acf_datalancamento;
                dto.acf_valor = antecipa.acf_valor;
                dto.acf_valepresente = antecipa.acf_valepresente;

                // The used amount is the sum of this advance's non-reversed movements, and it is
                // zero when the advance has none.
                decimal valorMov = 0;
                valorMov = repMovimento.Consultar(mov => mov.acf_id == antecipa.acf_id &&
                                                        mov.anm_estornado == false).ToList().Sum(a => a.anm_valor);

                // Only advances with something left enter the result. For example, a value of 100
                // with movements of 30 and 20 gives 50 used and a balance of 50. An advance fully
                // used at 100, or used beyond its value, is left out.
                if (dto.acf_valor > valorMov)
                {
                    dto.anm_valor = valorMov;
                    dto.ValorUtilizado = valorMov;
                    dto.SaldoAntecipacao = dto.acf_valor - valorMov;
                    antecipacoes.Add(dto);
                }
            }

            return antecipacoes.AsQueryable();
        }

        /// <summary>
        /// Records one use of a voucher against a note. The movement takes the note's emission date
        /// rather than the current time, and it is saved at once through the shared context.
        /// </summary>
        public AntecipacaoMovimento IncluirMovimentoSaidaVale(long codNotaFiscal, long valeId, decimal valorVale, DateTime dataEmissaoNota)
        {

            AntecipacaoMovimentoRepository repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);

            // The argument order is voucher id, date, amount and note, the same shape as the other
            // movement inserts in this class.
            AntecipacaoMovimento movimento = new AntecipacaoMovimento(valeId,
                                                                      dataEmissaoNota,
                                                                      valorVale,
                                                                      codNotaFiscal);

            repAntecipacaoMovimento.Inserir(movimento);
            repAntecipacaoMovimento.Salvar();

            return movimento;
        }


        /// <summary>
        /// Posts one movement per entry of the dynamic list and returns their sum. Each entry must
        /// expose valorQuitado, valorRestante, valorTotalNota, valorUtilizado and acf_id, and the
        /// note total used per entry is the entry's own valorTotalNota field.
        /// </summary>
        public decimal IncluirMovimento(dynamic antecipacao, decimal valorTotalNota, long codNotaFiscal)
        {
            AntecipacaoMovimentoRepository repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);
            decimal totalValeMovimentado = 0;
            decimal valor = 0;

            foreach (var movimentoVale in antecipacao)
            {
                // A nonzero valorQuitado caps the amount at the smaller of the voucher's remaining
                // balance and the note total. For example, remaining 40 with a total of 60 posts
                // 40, and remaining 80 with a total of 60 posts 60.
                if (movimentoVale.valorQuitado != 0)
                {
                    if (movimentoVale.valorRestante < movimentoVale.valorTotalNota)
                        valor = (decimal)movimentoVale.valorRestante;
                    else
                        valor = movimentoVale.valorTotalNota;
                }
                else
                {
                    // When valorQuitado is zero, the entry's valorUtilizado is posted exactly as
                    // given, with no cap.
                    valor = (decimal)movimentoVale.valorUtilizado;
                }
        
                

                // The running total is what the caller gets back. For example, entries of 40 and
                // 25 return 65.
                totalValeMovimentado += valor;

                // Each movement is stamped with the current server time and saved immediately, so
                // every entry is written through Salvar before the next one is read.
                AntecipacaoMovimento movimento = new AntecipacaoMovimento((long)movimentoVale.acf_id,
                                                                     DateTime.Now,
                                                                     valor,
                                                                     codNotaFiscal);

                // A new repository is built per entry, but all of them sit on the same shared
                // context.
                AntecipacaoMovimentoRepository insertAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);

                insertAntecipacaoMovimento.Inserir(movimento);
                insertAntecipacaoMovimento.Salvar();
            }

            return totalValeMovimentado;

        }

        /// <summary>
        /// Posts the movements sent by a point of sale and returns their total. An entry is skipped
        /// without error when its valorUtilizado is empty or its acf_id matches no stored advance,
        /// and skipped entries add nothing to the total.
        /// </summary>
        public decimal IncluirMovimentoPdv(dynamic antecipacao, long codNotaFiscal)
        {
            AntecipacaoMovimentoRepository repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
            decimal totalValeMovimentado = 0;

            foreach (var movimentoVale in antecipacao)
            {
                // foi colocado aqui, para o vale presente é pra baixar
                if (!string.IsNullOrEmpty((string)movimentoVale.valorUtilizado))
                {
                    // valorUtilizado is read first as a string for the emptiness test and then
                    // cast to decimal, so it must hold a value that converts both ways.
                    long acfId = (long)movimentoVale.acf_id;
                    // An unknown voucher id is skipped silently, not reported to the caller.
                    AntecipacaoClienteFornecedor antecipacaoPdv = repAntecipacao.BuscarPorId(acfId); // verifica se o vale existe na base
                    if (antecipacaoPdv != null)
                    {
                        AntecipacaoMovimento movimento = new AntecipacaoMovimento((long)movimentoVale.acf_id,
                                                                         DateTime.Now,
                                                                         (decimal)movimentoVale.valorUtilizado,
                                                                         codNotaFiscal);

                        // Each movement is saved as soon as it is built, so an exception on a
                        // later entry leaves the earlier ones written through the shared context.
                        repAntecipacaoMovimento.Inserir(movimento);
                        repAntecipacaoMovimento.Salvar();

                        // For example, entries of 30 and 20 that are both found return 50.
                        decimal novoValorUtilizado = totalValeMovimentado + (decimal)movimentoVale.valorUtilizado;
                        totalValeMovimentado = novoValorUtilizado;
                    }
                }
            }

            return totalValeMovimentado;

        }

        /// <summary>
        /// Settles the listed advances against a note. Each id that exists gets one movement for
        /// its valorUtilizado, dated now, and ids that are not found are skipped. The returned list
        /// holds only the movements actually saved, so its length can be compared with the input to
        /// detect misses.
        /// </summary>
        public List<AntecipacaoMovimento> LiquidarAntecipacao(List<Domain.DTO.API.Antecipacoes> antecipacoes, long NotaFiscalId)
        {
            AntecipacaoMovimentoRepository repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
            List<AntecipacaoMovimento> movimentacoes = new List<AntecipacaoMovimento>();

            foreach (var antecipa in antecipacoes)
            {
                // The lookup only checks that the advance exists. Its balance and reversal flag
                // are not consulted before the movement is posted.
                AntecipacaoClienteFornecedor getantecipa = repAntecipacao.BuscarPorId(antecipa.acf_id);

                if (getantecipa != null)
                {
                    AntecipacaoMovimento movimento = new AntecipacaoMovimento(antecipa.acf_id,
                                                                              System.DateTime.Now,
                                                                              antecipa.valorUtilizado,
                                                                              NotaFiscalId);

                    repAntecipacaoMovimento.Inserir(movimento);
                    repAntecipacaoMovimento.Salvar();
                    movimentacoes.Add(movimento);
                }
            }
            return movimentacoes;
        }

        /// <summary>
        /// Creates a gift voucher and its financial postings inside one unit of work. The voucher
        /// insert, the optional code assignment and the payment records for each billing line all
        /// go through uof.contexto, and any exception rolls the set back before it is thrown on.
        /// </summary>
        public AntecipacaoClienteFornecedor IncluirValePresente(int codigoEmpresa, long codigoLocal, Domain.DTO.API.AntecipacaoClienteFornecedorDTO dadosValePresente)
        {
            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor;
            using (UnitOfWork uof = new UnitOfWork())
            {
                try
                {
                    AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(uof.contexto);
                    // A second instance bound to the unit of work's context is needed because
                    // IncluirFinanceiroAntecipacao works through _contexto, and this instance's
                    // context may be a different one.
                    AntecipacaoClienteFornecedorAppService antecipacaoClienteFornecedorAppService = new AntecipacaoClienteFornecedorAppService(uof.contexto);

                    // The launch date is converted to server local time before it is stored, so a
                    // UTC date is shifted by the server's offset.
                    DateTime dataVale = dadosValePresente.acf_datalancamento;
                    dataVale = dataVale.ToLocalTime();
                    // Entry/exit type 2 together with the gift flag set to true marks this as a
                    // gift voucher. ListarValePresente and TotalRegistros select on that flag. The
                    // last argument is the recipient's name.
                    antecipacaoClienteFornecedor = new AntecipacaoClienteFornecedor(codigoEmpresa,
                                                                                codigoLocal,
                                                                                dadosValePresente.pes_id,
                                                                                2,
                                                                                dataVale,
                                                                                dadosValePresente.acf_datavalidade,
                                                                                dadosValePresente.ntf_id,
                                                                                true,
                                                                                dadosValePresente.acf_codigovalepresente,
                                                                                dadosValePresente.acf_valor,
                                                                                null,
                                                                                null,
                                                                                null,
                                                                                null,
                                                                                dadosValePresente.acf_observacao,
                                                                                dadosValePresente.acf_nomepresenteado);

                    // This save assigns acf_id, which both the code below and the financial
                    // postings need.
                    repAntecipacao.Inserir(antecipacaoClienteFornecedor);
                    repAntecipacao.Salvar();

                    // A blank code, whether null or empty, gets the generated one, built the same
                    // way as in IncluirAntecipacao once acf_id exists.
                    if (string.IsNullOrEmpty(antecipacaoClienteFornecedor.acf_codigovalepresente))
                    {
                        string codigoValePresente = codigoEmpresa.ToString().PadLeft(8, '0') + antecipacaoClienteFornecedor.acf_id.ToString() + codigoLocal.ToString() + dadosValePresente.pes_id.ToString();
                        antecipacaoClienteFornecedor.SetAcf_CodigoValePresente(codigoValePresente);
                        repAntecipacao.Editar(antecipacaoClienteFornecedor);
                        repAntecipacao.Salvar();
                    }

                    // The financial postings run after the voucher is saved because they read it
                    // back by acf_id and then update its links.
                    antecipacaoClienteFornecedorAppService.IncluirFinanceiroAntecipacao(codigoLocal, dadosValePresente, antecipacaoClienteFornecedor);

                    uof.Commit();

                    return antecipacaoClienteFornecedor;
                }
                catch (Exception ex)
                {
                    // The rollback discards this unit's work, and the exception then reaches the
                    // caller.
                    uof.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// PIX 03-12-2020
        /// Sobrecarga o incluir vale presente para atender a inclusão  dos dados fiscais da Antecipação na causa do pix que envia os seguintes dados
        /// NotaFiscalFormaPgto
        /// IntegraPagto
        /// Controle documento eletronico
        /// Recibo
        /// </summary>
        public Domain.DTO.API.AntecipacaoClienteFornecedorCommand IncluirValePresenteNew(int codigoEmpresa, long codigoLocal, Domain.DTO.API.AntecipacaoClienteFornecedorCommand dadosValePresente)
        {
            // Every record is written through uof.contexto in a fixed order: electronic document
            // control, receipt, payment integration, note payment line, voucher, and then the
            // financial postings. Each later record takes the id of an earlier one, and each new
            // id is copied back into the command that is returned.
            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor;
            using (UnitOfWork uof = new UnitOfWork())
            {
                try
                {
                    AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(uof.contexto);
                    AntecipacaoClienteFornecedorAppService antecipacaoClienteFornecedorAppService = new AntecipacaoClienteFornecedorAppService(uof.contexto);
                    // All repositories and the nested service share uof.contexto, so a single
                    // Commit or Rollback covers every record.
                    NotaFiscalFormaPgtoRepository repNotaFiscalFormaPgto = new NotaFiscalFormaPgtoRepository(uof.contexto);
                    IntegraPagtoRepository repIntegraPagto = new IntegraPagtoRepository(uof.contexto);

                    ControleDocumentoEletronico controleDocumentoEletronico = null;
                    Recibo recibo = null;
                    IntegraPagto integraPagto = null;
                    NotaFiscalFormaPgto notaFiscalFormaPgto = null;

                    // The electronic document record is optional. When it is sent, it is saved
                    // first so that its id can be written back into the command and linked to the
                    // receipt.
                    if (dadosValePresente.controleDocumentoEletronico != null)
                    {
                        ControleDocEletronicoRepository repControleDocEletronico = new ControleDocEletronicoRepository(uof.contexto);

                        controleDocumentoEletronico = new ControleDocumentoEletronico(dadosValePresente.controleDocumentoEletronico.cde_chaveacesso,
                                                                                      dadosValePresente.controleDocumentoEletronico.cde_protocolo,
                                                                                      dadosValePresente.controleDocumentoEletronico.cde_cstat,
                                                                                      dadosValePresente.controleDocumentoEletronico.cde_xmotivo);
                        repControleDocEletronico.Inserir(controleDocumentoEletronico);
                        repControleDocEletronico.Salvar();
                        dadosValePresente.controleDocumentoEletronico.cde_id = controleDocumentoEletronico.cde_id;
                    }

                    if (dadosValePresente.recibo != null)
                    {
                        // This is null when no electronic document came, and the receipt is then
                        // stored without that link.
                        long? cdeId = controleDocumentoEletronico?.cde_id;
                        ReciboRepository repRecibo = new ReciboRepository(uof.contexto);
                        recibo = new Recibo(dadosValePresente.recibo.loc_id,
                                                            dadosValePresente.recibo.usu_id,
                                                            dadosValePresente.recibo.ser_id,
                                                            dadosValePresente.recibo.rec_datahora,
                                                            dadosValePresente.recibo.rec_numero,
                                                            dadosValePresente.recibo.rec_statusdoceletronico,
                                                            dadosValePresente.recibo.rec_decricaofinanceiro,
                                                            cdeId,
                                                            dadosValePresente.recibo.pdv_id);
                        // The receipt is saved before the series update so that rec_id can be
                        // copied back into the command.
                        repRecibo.Inserir(recibo);
                        repRecibo.Salvar();
                        dadosValePresente.recibo.rec_id = recibo.rec_id;

                        // When a series is given, the series' last issued number is moved to this
                        // receipt's number. rec_numero must parse as Int64; otherwise Parse throws
                        // and the whole unit rolls back.
                        if (dadosValePresente.recibo.ser_id != null)
                        {
                            SerieFiscalRepository repSerieFiscal = new SerieFiscalRepository(uof.contexto);
                            SerieFiscal serieFiscal = repSerieFiscal.BuscarPorId(dadosValePresente.recibo.ser_id.Value);
                            serieFiscal.SetSer_UltimoNumEmitido(Int64.Parse(recibo.rec_numero));

                            repSerieFiscal.Editar(serieFiscal);
                            repSerieFiscal.Salvar();
                        }

                    }

                    // For payment integration, a command without imp_id creates a new record and
                    // takes its id, and one with imp_id reuses the stored record. Without
                    // integrapgto, the note payment line gets no integration link.
                    if (dadosValePresente.integrapgto != null)
                    {
                        IntegraPagtoAppService integraPagtoAppService = new IntegraPagtoAppService(uof.contexto);

                        if (dadosValePresente.integrapgto.imp_id == null)
                        {
                            integraPagto = integraPagtoAppService.Incluir(codigoLocal, dadosValePresente.integrapgto);
                            dadosValePresente.integrapgto.imp_id = integraPagto?.imp_id;
                        }
                        else
                        {
                            integraPagto = integraPagtoAppService.Buscar(dadosValePresente.integrapgto.imp_id.Value);
                        }
                    }

                    // The note payment line is created every time. It carries the voucher value,
                    // payment method, condition and code, plus the integration and receipt ids
                    // when they are present.
                    notaFiscalFormaPgto = new NotaFiscalFormaPgto(null,
                                                                       dadosValePresente.fpg_id,
                                                                       dadosValePresente.cpg_id,
                                                                       dadosValePresente.acf_valor,
                                                                       dadosValePresente.acf_codigovalepresente,
                                                                       integraPagto?.imp_id,
                                                                       recibo?.rec_id);

                    repNotaFiscalFormaPgto.Inserir(notaFiscalFormaPgto);
                    repNotaFiscalFormaPgto.Salvar();
                    // The command must carry a notaFiscalFormaPgto object because its nfp_id is
                    // set here; a null one throws and rolls the unit back.
                    dadosValePresente.notaFiscalFormaPgto.nfp_id = notaFiscalFormaPgto.nfp_id;

                    // As in IncluirValePresente, the launch date is moved to server local time
                    // before it is stored.
                    DateTime dataVale = dadosValePresente.acf_datalancamento;
                    dataVale = dataVale.ToLocalTime();
                    // The voucher has the same shape as in IncluirValePresente, but with no note
                    // id, and it records the payment method, condition and note payment line id on
                    // the voucher itself.
                    antecipacaoClienteFornecedor = new AntecipacaoClienteFornecedor(codigoEmpresa,
                                                                                        codigoLocal,
                                                                                        dadosValePresente.pes_id,
                                                                                        2,
                                                                                        dataVale,
                                                                                        dadosValePresente.acf_datavalidade,
                                                                                        null,
                                                                                        true,
                                                                                        dadosValePresente.acf_codigovalepresente,
                                                                                        dadosValePresente.acf_valor,
                                                                                        dadosValePresente.fpg_id,
                                                                                        dadosValePresente.cpg_id,
                                                                                        null,
                                                                                        null,
                                                                                        dadosValePresente.acf_observacao,
                                                                                        dadosValePresente.acf_nomepresenteado,
                                                                                        notaFiscalFormaPgto.nfp_id);

                    repAntecipacao.Inserir(antecipacaoClienteFornecedor);
                    repAntecipacao.Salvar();

                    // Generation happens only when the command brought no code, after the save
                    // that assigned acf_id.
                    if (string.IsNullOrEmpty(antecipacaoClienteFornecedor.acf_codigovalepresente))
                    {
                        string codigoValePresente = codigoEmpresa.ToString().PadLeft(8, '0') + antecipacaoClienteFornecedor.acf_id.ToString() + codigoLocal.ToString() + dadosValePresente.pes_id.ToString();
                        antecipacaoClienteFornecedor.SetAcf_CodigoValePresente(codigoValePresente);
                        repAntecipacao.Editar(antecipacaoClienteFornecedor);
                        repAntecipacao.Salvar();
                    }

                    // The postings write new ids into objects inside the command, such as card
                    // receipt ids, so the command they return is the one kept.
                    dadosValePresente = antecipacaoClienteFornecedorAppService.IncluirFinanceiroAntecipacaoNew(codigoLocal, dadosValePresente, notaFiscalFormaPgto, antecipacaoClienteFornecedor);

                    // The voucher id and its posting links are copied into the command so the
                    // caller gets them without another read.
                    dadosValePresente.acf_id = antecipacaoClienteFornecedor.acf_id;
                    dadosValePresente.mcc_id = antecipacaoClienteFornecedor.mcc_id;
                    dadosValePresente.cpr_id = antecipacaoClienteFornecedor.cpr_id;

                    uof.Commit();

                    return dadosValePresente;
                }
                catch (Exception ex)
                {
                    uof.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts the voucher's payment for the single payment method in the command, chosen by the
        /// method's fpg_tipopagamento code. Codes 1, 17 and 20 make a current-account entry; 2
        /// makes an entry plus the cheques; 5 makes a receivable with installments; 3 and 4 make
        /// card receipts. Any other code posts nothing. The voucher is reloaded, has its mcc_id or
        /// cpr_id set, and is saved at the end.
        /// </summary>
        private Domain.DTO.API.AntecipacaoClienteFornecedorCommand IncluirFinanceiroAntecipacaoNew(long codigoLocal, Domain.DTO.API.AntecipacaoClienteFornecedorCommand dadosValePresente, NotaFiscalFormaPgto notaFiscalFormaPgto, AntecipacaoClienteFornecedor dadosAnt)
        {
            FormaPagamentoRepository repFormaPagamento = new FormaPagamentoRepository(_contexto);
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
            var repMovimentoContaCorrenteAppService = new MovimentoContaCorrenteAppService(_contexto);
            ChequeAppService chequeAppservice = new ChequeAppService(_contexto);
            var valePresente = repAntecipacao.BuscarPorId(dadosAnt.acf_id);
            FormaPagamento formaPagamento = repFormaPagamento.BuscarPorId(dadosValePresente.fpg_id);

            // The account comes from the command when it is given, and otherwise from the payment
            // method's default account. For example, a null command account with a method account
            // of 7 uses 7.
            long? idCtc = dadosValePresente.ctc_id;
            if (idCtc == null)
            {
                idCtc = formaPagamento.ctc_id;
            }
            // Types 1, 17 and 20 need an account and throw when neither source provides one. Type
            // 2 posts its entry even when the account is null.
            if (formaPagamento.fpg_tipopagamento == 1)
            {
                if (idCtc == null)
                {
                    throw new Exception("Não foi informado o código da conta corrente!");
                }

                var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                movimentoContaCorrente.loc_id = codigoLocal;
                movimentoContaCorrente.ctc_id = idCtc;
                movimentoContaCorrente.mcc_valor = dadosValePresente.acf_valor;
                movimentoContaCorrente.nfp_id = notaFiscalFormaPgto.nfp_id;
                movimentoContaCorrente.ntf_id = notaFiscalFormaPgto.ntf_id;
                movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                movimentoContaCorrente.mcc_complemento = "Venda à Vista vale presente" + dadosAnt.acf_codigovalepresente;
                // RegistrarEntrada returns the entry whose mcc_id links the voucher to its money
                // movement, which ExcluirValePresente later reverses.
                var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                valePresente.SetMcc_Id(entradaCaixa.mcc_id);
            }
            else if (formaPagamento.fpg_tipopagamento == 17 || formaPagamento.fpg_tipopagamento == 20)
            {
                // The PIX types, 17 and 20, differ from type 1 only in the text of the entry's
                // complement.
                if (idCtc == null)
                {
                    throw new Exception("Não foi informado o código da conta corrente!");
                }

                var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                movimentoContaCorrente.loc_id = codigoLocal;
                movimentoContaCorrente.ctc_id = idCtc;
                movimentoContaCorrente.mcc_valor = dadosValePresente.acf_valor;
                movimentoContaCorrente.nfp_id = notaFiscalFormaPgto.nfp_id;
                movimentoContaCorrente.ntf_id = notaFiscalFormaPgto.ntf_id;
                movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                movimentoContaCorrente.mcc_complemento = "Venda à Vista(PIX) vale presente" + dadosAnt.acf_codigovalepresente;
                var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                valePresente.SetMcc_Id(entradaCaixa.mcc_id);
            }
            else if (formaPagamento.fpg_tipopagamento == 2)
            {
                // Unlike types 1, 17 and 20, this entry carries no note id, and a missing account
                // does not stop it.
                var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                movimentoContaCorrente.loc_id = codigoLocal;
                movimentoContaCorrente.ctc_id = idCtc;
                movimentoContaCorrente.mcc_valor = dadosValePresente.acf_valor;
                movimentoContaCorrente.nfp_id = notaFiscalFormaPgto.nfp_id;
                movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                movimentoContaCorrente.mcc_complemento = "Venda à Vista(Cheque) vale presente" + dadosAnt.acf_codigovalepresente;
                var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                valePresente.SetMcc_Id(entradaCaixa.mcc_id);

                // Each cheque is stored with the entry's mcc_id, which ties every cheque of the
                // voucher to that one entry.
                foreach (var item in dadosValePresente.cheques)
                {
                    DateTime? chqEmissorClienteDesde = null;
                    int? chqEmissorClienteDesdeNoInt = null;

                    // The customer-since value is stored as the month digits followed by the year
                    // digits, with no padding, after the date is moved to local time. For example,
                    // March 2015 gives 32015 and November 2015 gives 112015.
                    if (item.chq_emissorclientedesde != null)
                    {
                        chqEmissorClienteDesde = Convert.ToDateTime(item.chq_emissorclientedesde);
                        chqEmissorClienteDesde = chqEmissorClienteDesde.Value.ToLocalTime();
                        chqEmissorClienteDesdeNoInt = Convert.ToInt32(chqEmissorClienteDesde.Value.Month.ToString() + chqEmissorClienteDesde.Value.Year.ToString());
                    }

                    // The argument before the CMC7 field is fixed at 0 for every cheque posted
                    // here.
                    var chq = new Cheque(codigoLocal,
                                         item.ban_id,
                                         entradaCaixa.mcc_id,
                                         item.pes_id,
                                         item.chq_agencia,
                                         item.chq_numero,
                                         item.chq_dataemissao,
                                         item.chq_bompara,
                                         item.chq_valor,
                                         item.chq_codigocompensacao,
                                         item.chq_c1,
                                         item.chq_c2,
                                         item.chq_c3,
                                         item.chq_serie,
                                         item.chq_contacorrente,
                                         item.chq_nomeemissor,
                                         item.chq_cpfcnpjemissor,
                                         item.chq_rgieemissor,
                                         item.chq_telefoneemissor,
                                         chqEmissorClienteDesdeNoInt,
                                         item.chq_observacao,
                                         0,
                                         item.chq_cmc7);

                    chequeAppservice.Incluir(chq);
                }
            }
            else if (formaPagamento.fpg_tipopagamento == 5)
            {

                // Type 5 creates one receivable. Its document number is the voucher's acf_id as
                // text, and its installment count is the number of installments sent.
                ContaPagarReceberRepository repContaPagarReceber = new ContaPagarReceberRepository(_contexto);
                ParcelaRepository repParcela = new ParcelaRepository(_contexto);
                var qtdParcelas = dadosValePresente.parcelas.Count();

                // The argument 1 sits in the same place in both posting methods. The description
                // repeats the acf_id, and the issue date is the current local time.
                var ch = new ContaPagarReceber(codigoLocal,
                                               dadosValePresente.ctg_id,
                                               null,
                                               notaFiscalFormaPgto.ntf_id,
                                               dadosValePresente.pes_id.Value,
                                               Convert.ToString(dadosAnt.acf_id),
                                               qtdParcelas,
                                               1,
                                               "Venda a Prazo Vale Presente " + Convert.ToString(dadosAnt.acf_id),
                                               null,
                                               null,
                                               null,
                                               "",
                                               DateTime.Now.ToLocalTime(),
                                               notaFiscalFormaPgto.nfp_id);
                // The receivable is saved before the installments so that cpr_id exists for the
                // title number and for each installment's link.
                repContaPagarReceber.Inserir(ch);
                repContaPagarReceber.Salvar();
                valePresente.SetCpr_Id(ch.cpr_id);

                var nrTitulo = "";
                // The title number is the local id padded to 8 digits followed by cpr_id padded to
                // 14. For example, local 3 and cpr 57 give 0000000300000000000057.
                nrTitulo = codigoLocal.ToString().PadLeft(8, '0') + ch.cpr_id.ToString().PadLeft(14, '0');

                int nroparcela = 1;
                // Installments are numbered from 1 in due-date order, whatever order they were
                // sent in. Each number appends the sequence padded to 3 digits, so the second one
                // ends in 002. The due date and its repeat are both converted to local time, and
                // every installment starts open.
                foreach (var itemp in dadosValePresente.parcelas.OrderBy(c => c.prc_datavencimento))
                {
                    var nrParcela = nrTitulo + nroparcela.ToString().PadLeft(3, '0');
                    var p = new Parcela(ch.cpr_id,
                                        null, //mcc_id
                                        nroparcela,
                                        itemp.prc_valor,
                                        itemp.prc_datavencimento.ToLocalTime(),
                                        itemp.prc_datavencimento.ToLocalTime(),
                                        null,
                                        nrParcela,
                                        StatusParcela.ParcelaAberta);

                    repParcela.Inserir(p);
                    repParcela.Salvar();
                    nroparcela++;
                }
            }
            else if (formaPagamento.fpg_tipopagamento == 3 || formaPagamento.fpg_tipopagamento == 4)
            {
                // Types 3 and 4 store one card receipt per entry in recebimentoCartao, each with
                // its own acquirer, NSU, installment and expected date. Each receipt is linked to
                // the note payment line created earlier.
                foreach (var item in dadosValePresente.recebimentoCartao)
                {
                    var repRecebimentoCartao = new RecebimentoCartaoRepository(_contexto);

                    var rec = new RecebimentoCartao(codigoLocal,
                                                    notaFiscalFormaPgto.ntf_id,
                                                    item.bce_id,
                                                    item.rcc_parcelarecebimento,
                                                    item.rcc_valor,
                                                    item.rcc_nsu,
                                                    item.rcc_previsaorecebimento,
                                                    false,
                                                    notaFiscalFormaPgto.nfp_id,
                                                    dadosValePresente.fpg_id,
                                                    dadosValePresente.cpg_id,
                                                    DateTime.Now,
                                                    item.adq_id,
                                                    false);
                    repRecebimentoCartao.Inserir(rec);
                    repRecebimentoCartao.Salvar();
                    // The new rcc_id and nfp_id are copied back into the entry, so the returned
                    // command carries them.
                    item.rcc_id = rec.rcc_id;
                    item.nfp_id = rec.nfp_id;
                }
            }

            // The voucher is saved once at the end, whichever branch ran, so it keeps any link set
            // above. A type that matches no branch still reaches this save.
            repAntecipacao.Editar(valePresente);
            repAntecipacao.Salvar();

            return dadosValePresente;
        }

        /// <summary>
        /// This older form of the posting walks each faturamento line, each with its own payment
        /// method, and applies the same type codes as IncluirFinanceiroAntecipacaoNew. Amounts come
        /// from each line's valor, and each line's nfp_id serves as the note payment link.
        /// </summary>
        private void IncluirFinanceiroAntecipacao(long codigoLocal, Domain.DTO.API.AntecipacaoClienteFornecedorDTO dadosValePresente, AntecipacaoClienteFornecedor dadosAnt)
        {
            FormaPagamentoRepository repFormaPagamento = new FormaPagamentoRepository(_contexto);
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
            var repMovimentoContaCorrenteAppService = new MovimentoContaCorrenteAppService(_contexto);
            ChequeAppService chequeAppservice = new ChequeAppService(_contexto);
            // The voucher is reloaded once, before the loop, and every line updates this same
            // instance.
            var valePresente = repAntecipacao.BuscarPorId(dadosAnt.acf_id);

            foreach (var item in dadosValePresente.faturamento)
            {
                FormaPagamento formaPagamento = repFormaPagamento.BuscarPorId(item.fpg_id);

                // Account resolution and the missing-account exception follow the same rule as in
                // IncluirFinanceiroAntecipacaoNew, applied to each line.
                long? idCtc = item.ctc_id;
                if (idCtc == null)
                {
                    idCtc = formaPagamento.ctc_id;
                }
                if (formaPagamento.fpg_tipopagamento == 1)
                {
                    if (idCtc == null)
                    {
                        throw new Exception("Não foi informado o código da conta corrente!");
                    }

                    var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                    movimentoContaCorrente.loc_id = codigoLocal;
                    movimentoContaCorrente.ctc_id = idCtc;
                    movimentoContaCorrente.mcc_valor = item.valor;
                    movimentoContaCorrente.nfp_id = item.nfp_id;
                    // This form takes the note id from the voucher data, whereas the newer method
                    // takes it from the note payment line.
                    movimentoContaCorrente.ntf_id = dadosValePresente.ntf_id;
                    movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                    movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                    movimentoContaCorrente.mcc_complemento = "Venda à Vista vale presente" + dadosAnt.acf_codigovalepresente;
                    var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                    valePresente.SetMcc_Id(entradaCaixa.mcc_id);
                }
                else if (formaPagamento.fpg_tipopagamento == 20 || formaPagamento.fpg_tipopagamento == 17)
                {
                    if (idCtc == null)
                    {
                        throw new Exception("Não foi informado o código da conta corrente!");
                    }

                    var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                    movimentoContaCorrente.loc_id = codigoLocal;
                    movimentoContaCorrente.ctc_id = idCtc;
                    movimentoContaCorrente.mcc_valor = item.valor;
                    movimentoContaCorrente.nfp_id = item.nfp_id;
                    movimentoContaCorrente.ntf_id = dadosValePresente.ntf_id;
                    movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                    movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                    movimentoContaCorrente.mcc_complemento = "Venda à Vista(PIX) vale presente" + dadosAnt.acf_codigovalepresente;
                    var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                    valePresente.SetMcc_Id(entradaCaixa.mcc_id);
                }
                else if (formaPagamento.fpg_tipopagamento == 2)
                {
                    var movimentoContaCorrente = new Domain.DTO.API.MovimentoContaCorrente();
                    movimentoContaCorrente.loc_id = codigoLocal;
                    movimentoContaCorrente.ctc_id = idCtc;
                    movimentoContaCorrente.mcc_valor = item.valor;
                    movimentoContaCorrente.nfp_id = item.nfp_id;
                    movimentoContaCorrente.pes_id = dadosValePresente.pes_id;
                    movimentoContaCorrente.ctg_id = dadosValePresente.ctg_id;
                    movimentoContaCorrente.mcc_complemento = "Venda à Vista(Cheque) vale presente" + dadosAnt.acf_codigovalepresente;
                    var entradaCaixa = repMovimentoContaCorrenteAppService.RegistrarEntrada(codigoLocal, movimentoContaCorrente);
                    valePresente.SetMcc_Id(entradaCaixa.mcc_id);

                    // The cheques belong to this billing line and are all tied to the entry just
                    // registered for it.
                    foreach (var itemch in item.cheques)
                    {
                        DateTime? chqEmissorClienteDesde = null;
                        int? chqEmissorClienteDesdeNoInt = null;

                        if (itemch.chq_emissorclientedesde != null)
                        {
                            chqEmissorClienteDesde = Convert.ToDateTime(itemch.chq_emissorclientedesde);
                            chqEmissorClienteDesde = chqEmissorClienteDesde.Value.ToLocalTime();
                            chqEmissorClienteDesdeNoInt = Convert.ToInt32(chqEmissorClienteDesde.Value.Month.ToString() + chqEmissorClienteDesde.Value.Year.ToString());
                        }

                        var chq = new Cheque(codigoLocal,
                                             itemch.ban_id,
                                             entradaCaixa.mcc_id,
                                             itemch.pes_id,
                                             itemch.chq_agencia,
                                             itemch.chq_numero,
                                             itemch.chq_dataemissao,
                                             itemch.chq_bompara,
                                             itemch.chq_valor,
                                             itemch.chq_codigocompensacao,
                                             itemch.chq_c1,
                                             itemch.chq_c2,
                                             itemch.chq_c3,
                                             itemch.chq_serie,
                                             itemch.chq_contacorrente,
                                             itemch.chq_nomeemissor,
                                             itemch.chq_cpfcnpjemissor,
                                             itemch.chq_rgieemissor,
                                             itemch.chq_telefoneemissor,
                                             chqEmissorClienteDesdeNoInt,
                                             itemch.chq_observacao,
                                             0,
                                             itemch.chq_cmc7);
                        chequeAppservice.Incluir(chq);
                    }
                }
                else if (formaPagamento.fpg_tipopagamento == 5)
                {
                    ContaPagarReceberRepository repContaPagarReceber = new ContaPagarReceberRepository(_contexto);
                    ParcelaRepository repParcela = new ParcelaRepository(_contexto);

                    // The installment count comes from this line's parcelas. A voucher paid with
                    // two type 5 lines creates two receivables, and cpr_id ends up pointing to the
                    // last one.
                    var qtdParcelas = item.parcelas.Count();
                    var ch = new ContaPagarReceber(codigoLocal,
                                                   dadosValePresente.ctg_id,
                                                   null,
                                                   dadosValePresente.ntf_id,
                                                   dadosValePresente.pes_id.Value,
                                                   Convert.ToString(dadosAnt.acf_id),
                                                   qtdParcelas,
                                                   1,
                                                   "Venda a Prazo Vale Presente " + Convert.ToString(dadosAnt.acf_id),
                                                   null,
                                                   null,
                                                   default(DateTime?),
                                                   "",
                                                   DateTime.Now.ToLocalTime(),
                                                   item.nfp_id);

                    repContaPagarReceber.Inserir(ch);
                    repContaPagarReceber.Salvar();
                    valePresente.SetCpr_Id(ch.cpr_id);

                    var nrTitulo = "";
                    // The title and installment numbers follow the same padding as in the newer
                    // method: local id to 8 digits, cpr_id to 14, and the sequence to 3.
                    nrTitulo = codigoLocal.ToString().PadLeft(8, '0') + ch.cpr_id.ToString().PadLeft(14, '0');

                    int nroparcela = 1;
                    foreach (var itemp in item.parcelas.OrderBy(c => c.prc_datavencimento))
                    {
                        var nrParcela = nrTitulo + nroparcela.ToString().PadLeft(3, '0');
                        var p = new Parcela(ch.cpr_id,
                                            null,
                                            nroparcela,
                                            itemp.prc_valor,
                                            itemp.prc_datavencimento.ToLocalTime(),
                                            itemp.prc_datavencimento.ToLocalTime(),
                                            null,
                                            nrParcela,
                                            StatusParcela.ParcelaAberta);

                        repParcela.Inserir(p);
                        repParcela.Salvar();
                        nroparcela++;
                    }
                }
                else if (formaPagamento.fpg_tipopagamento == 3 || formaPagamento.fpg_tipopagamento == 4)
                {
                    // Here card receipts come from the line's installments, one receipt per
                    // installment using its number, value and due date as the expected date. All
                    // of them share the line's NSU and card id, and bce_id must be set or .Value
                    // throws.
                    foreach (var itemp in item.parcelas)
                    {
                        var repRecebimentoCartao = new RecebimentoCartaoRepository(_contexto);

                        // No acquirer is recorded on these receipts, unlike the newer method,
                        // which takes adq_id from each entry.
                        var rec = new RecebimentoCartao(codigoLocal,
                                                        dadosValePresente.ntf_id,
                                                        item.bce_id.Value,
                                                        itemp.prc_numeroparcela,
                                                        itemp.prc_valor,
                                                        item.rcc_nsu,
                                                        itemp.prc_datavencimento,
                                                        false,
                                                        item.nfp_id,
                                                        item.fpg_id,
                                                        dadosValePresente.cpg_id,
                                                        DateTime.Now,
                                                        null,
                                                        false);
                        repRecebimentoCartao.Inserir(rec);
                        repRecebimentoCartao.Salvar();
                    }
                }

                // The voucher's payment method and condition are overwritten for each line, so
                // after several lines they hold the last line's values. mcc_id is likewise
                // overwritten by each line of an entry type.
                valePresente.SetFpg_Id(item.fpg_id);
                valePresente.SetCpg_Id(item.cpg_id);

                // The voucher is saved after every line, so an exception on a later line leaves
                // the earlier lines' updates written through _contexto.
                repAntecipacao.Editar(valePresente);
                repAntecipacao.Salvar();
            }
        }

        /// <summary>
        /// Lists the company's gift vouchers with the used amount and balance computed in SQL by
        /// F_ValorPagoAntecipacao. The optional filters add their clauses and parameters in step,
        /// and ComandoSql fills the {n} placeholders from the list by position.
        /// </summary>
        public IQueryable<AntecipacaoClienteFornecedorDTO> ListarValePresente(int codigoEmpresa, long codigoLocal, bool mostrarValeQuitado, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // codigoLocal takes index 1, so the first optional parameter lands at {2}.
            parametros.Add(codigoLocal);
            var repositorio = new MelbeTro.Data.Repositories.RepositoryBase<AntecipacaoClienteFornecedorDTO>(new MelbeTro.Data.Context.MelbeTroContext());
            string select = @"select AntecipacaoClienteFornecedor.emp_id, AntecipacaoClienteFornecedor.loc_id, AntecipacaoClienteFornecedor.pes_id,
                                Pessoa.pes_nome, AntecipacaoClienteFornecedor.acf_datalancamento, AntecipacaoClienteFornecedor.acf_datavalidade, AntecipacaoClienteFornecedor.acf_codigovalepresente, 
                                AntecipacaoClienteFornecedor.acf_valor, AntecipacaoClienteFornecedor.acf_id, AntecipacaoClienteFornecedor.acf_nomepresenteado,
                                FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, CondicaoPagamento.cpg_id, CondicaoPagamento.cpg_descricao, F_ValorPagoAntecipacao(AntecipacaoClienteFornecedor.acf_id) as ValorUtilizado,
                                (AntecipacaoClienteFornecedor.acf_valor - F_ValorPagoAntecipacao(AntecipacaoClienteFornecedor.acf_id)) as SaldoAntecipacao
                                from antecipacaoclientefornecedor 
                                LEFT join Pessoa on(Pessoa.pes_id = AntecipacaoClienteFornecedor.pes_id)
                                left join FormaPagamento on (FormaPagamento.fpg_id = AntecipacaoClienteFornecedor.fpg_id)
                                left join CondicaoPagamento on (CondicaoPagamento.cpg_id = AntecipacaoClienteFornecedor.cpg_id)
                                where antecipacaoclientefornecedor.emp_id = {0}                                
                                and AntecipacaoClienteFornecedor.acf_valepresente = true";
            // Unless settled vouchers are requested, only those with a positive balance remain.
            // For example, a value of 100 with 100 used is dropped.
            if (!mostrarValeQuitado)
            {
                select += @" and AntecipacaoClienteFornecedor.acf_valor - F_ValorPagoAntecipacao(AntecipacaoClienteFornecedor.acf_id) > 0";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is wrapped in % and matched with PostgreSQL's case-insensitive ilike
                // against either the recipient's name or the voucher code.
                parametros.Add("%" + filtro + "%");
                select = select + " and (AntecipacaoClienteFornecedor.acf_nomepresenteado ilike {2} or AntecipacaoClienteFornecedor.acf_codigovalepresente ilike {2})";
            }

            if (dataInicial != null)
            {
                parametros.Add(dataInicial);
                // The placeholder index is the parameter's position at the moment it is added.
                // With a filter and both dates, the filter is {2}, the start {3} and the end {4};
                // without a filter, the dates become {2} and {3}. Both sides are cast to date, so
                // the time of day is ignored and both end days are included.
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date) >= cast({" + (parametros.Count - 1) + "} as date)";
            }
            if (dataFinal != null)
            {
                parametros.Add(dataFinal);
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date) <= cast({" + (parametros.Count - 1) + "} as date)";
            }

            return repositorio.ComandoSql(select, parametros);
        }

        /// <summary>
        /// Deletes a gift voucher and reverses what it posted: its current-account entry and, for a
        /// receivable, the receivable itself, its installments and any account entry tied to an
        /// installment. Each step uses its own context and commits on its own rather than together.
        /// </summary>
        public bool ExcluirValePresente(long idVale)
        {
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());

            var antecipacao = repAntecipacao.BuscarPorId(idVale);

            // The linked ids are copied before the delete, because the entity is gone after
            // Commit.
            long? idMovimentoContaCorrente = null;
            long? idContaPagarReceber = null;

            if (antecipacao.mcc_id != null)
            {
                idMovimentoContaCorrente = antecipacao.mcc_id.Value;
            }
            if (antecipacao.cpr_id != null)
            {
                idContaPagarReceber = antecipacao.cpr_id.Value;
            }

            // The delete is committed before any reversal runs, so it stays in place even if a
            // later step throws.
            repAntecipacao.Deletar(antecipacao);
            repAntecipacao.Commit();

            if (idMovimentoContaCorrente != null)
            {
                var repMovimentoContaCorrenteAppService = new MovimentoContaCorrenteAppService();
                // Reversing the voucher's own entry is handed to MovimentoContaCorrenteAppService,
                // which opens its own context.
                repMovimentoContaCorrenteAppService.EstornarLancamento(idMovimentoContaCorrente.Value);
            }

            if (idContaPagarReceber != null)
            {
                ContaPagarReceberRepository repContaPagarReceber = new ContaPagarReceberRepository(new MelbeTroContext());
                ParcelaRepository repParcelas = new ParcelaRepository(new MelbeTroContext());

                var contaPagarReceber = repContaPagarReceber.Buscar(cp => cp.cpr_id == idContaPagarReceber.Value);
                var listaParcelas = repParcelas.Consultar(pa => pa.cpr_id == contaPagarReceber.cpr_id).ToList();

                if (contaPagarReceber != null)
                {
                    // The receivable is marked as reversed rather than deleted, and it is
                    // committed before the installments are handled.
                    contaPagarReceber.cpr_estornado = true;
                    repContaPagarReceber.Editar(contaPagarReceber);
                    repContaPagarReceber.Commit();
                    foreach (var item in listaParcelas)
                    {
                        // Installments are also marked as reversed, not deleted.
                        item.SetPrc_Estornado(true);
                        repParcelas.Editar(item);

                        MovimentoContaCorrenteRepository repMovimentoContaCorrente = new MovimentoContaCorrenteRepository(new MelbeTroContext());
                        // An account entry carrying the installment's prc_id, if there is one, is
                        // marked as reversed and committed straight away on its own context.
                        var mcc = repMovimentoContaCorrente.Buscar(mo => mo.prc_id == item.prc_id);
                        if (mcc != null)
                        {
                            mcc.mcc_estornado = true;
                            repMovimentoContaCorrente.Editar(mcc);
                            repMovimentoContaCorrente.Commit();
                        }
                    }
                    // The installment flags are committed together, after the loop.
                    repParcelas.Commit();
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the gift voucher PDF. It walks the local's address through LogradouroCidade to
        /// the street, district, city, postal code and state. It then lays out the company name and
        /// address, giver, recipient, date and value in one table, and the barcode with the spaced
        /// code in a second. The address lookups unwrap nullable ids with .Value, so the local
        /// needs a complete address record.
        /// </summary>
        public byte[] GerarComprovante(long idValePresente)
        {
            AntecipacaoClienteFornecedor valePresente = repositorioAntecipacao.BuscarPorId(idValePresente);
            EmpresaRepository repEmpresa = new EmpresaRepository(new MelbeTroContext());
            Empresa empresa = repEmpresa.BuscarPorId(valePresente.emp_id);
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            Local local = repLocal.BuscarPorId(valePresente.loc_id.Value);
            LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            LogradouroCidade logCidade = repLogradouroCidade.BuscarPorId(local.lcd_id);
            LogradouroRepository repLogradouro = new LogradouroRepository(new MelbeTroContext());
            Logradouro rua = repLogradouro.BuscarPorId(logCidade.log_id);
            BairroRepository repBairro = new BairroRepository(new MelbeTroContext());
            Bairro bairro = repBairro.BuscarPorId(logCidade.bai_id.Value);
            CidadeRepository repCidade = new CidadeRepository(new MelbeTroContext());
            Cidade cidade = repCidade.BuscarPorId(logCidade.cid_id.Value);
            CepRepository repCep = new CepRepository(new MelbeTroContext());
            Cep cep = repCep.BuscarPorId(logCidade.cep_id.Value);
            EstadoRepository repEstado = new EstadoRepository(new MelbeTroContext());
            Estado estado = repEstado.BuscarPorId(cidade.est_id);
            PessoaRepository repPessoa = new PessoaRepository(new MelbeTroContext());
            Pessoa pessoa = null;

            // The giver line is printed only when the voucher has a person; otherwise an empty
            // paragraph takes its place.
            if (valePresente.pes_id != null)
                pessoa = repPessoa.BuscarPorId(valePresente.pes_id.Value);

            MemoryStream ms = new MemoryStream();
            // Uses the small paperback page size with 20-point margins on every side.
            DocumentoPdf = new Document(iTextSharp.text.PageSize.PenguinSmallPaperback);
            DocumentoPdf.SetMargins(20f, 20f, 20f, 20f);
            DocumentoPdf.AddCreationDate();
            // The writer streams into ms. Pages exist only after Open, and the bytes are complete
            // only after Close.
            PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, ms);
            DocumentoPdf.Open();

            // A one-column table at 80% of the page width, left aligned, with borderless default
            // cells, holds the text block.
            PdfPTable table = new PdfPTable(1);
            table.DefaultCell.FixedHeight = 80; ;
            table.DefaultCell.Border = 0;
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 0f;
            float[] widths = new float[] { 80f };
            table.SetWidths(widths);
            table.WidthPercentage = 80;

            var celula = new PdfPCell();
            Paragraph TextEmpresa = new Paragraph(empresa.emp_razaosocial, new Font(FonteVale, 8, TextoNegrito));
            TextEmpresa.Alignment = Element.ALIGN_CENTER;
            Paragraph TextLogradouro = new Paragraph(rua.log_logradouro.Trim() + ", " + local.loc_numeroestabelecimento, new Font(FonteVale, 8, TextoRegular));
            TextLogradouro.Alignment = Element.ALIGN_CENTER;
            Paragraph TextoBairro = new Paragraph(bairro.bai_nome + " - " + cep.cep_cep.CodigoCep, new Font(FonteVale, 8, TextoRegular));
            TextoBairro.Alignment = Element.ALIGN_CENTER;
            Paragraph TextoCidade = new Paragraph(cidade.cid_descricao.Trim() + " - " + estado.est_sigla, new Font(FonteVale, 8, TextoRegular));
            TextoCidade.Alignment = Element.ALIGN_CENTER;
            Paragraph Enter = new Paragraph("");
            Paragraph txtPessoa = new Paragraph("");
            if (pessoa != null)
            {
                txtPessoa = new Paragraph("DE: " + pessoa.pes_nome, new Font(FonteVale, 8, TextoRegular));
            }
            Paragraph txtParaPresenteado = new Paragraph("PARA: " + valePresente.acf_nomepresenteado, new Font(FonteVale, 8, TextoRegular));
            Paragraph txtValorPresente = new Paragraph("VALOR: " + valePresente.acf_valor.ToString(), new Font(FonteVale, 10, TextoRegular));
            // Only the date part of the launch is printed, as dd/MM/yyyy.
            Paragraph txtDataEmissaoComprovante = new Paragraph("GERADO EM: " + ((valePresente.acf_datalancamento.Date).ToString("dd/MM/yyyy")), new Font(FonteVale, 8, TextoRegular));

            PdfPTable table2 = new PdfPTable(1);
            table2.SpacingBefore = 1;
            table2.WidthPercentage = 80;
            table2.DefaultCell.FixedHeight = 80;
            table2.HorizontalAlignment = 0;
            var cell = new PdfPCell();
            // The barcode encodes the raw code, while the text below shows it grouped by
            // TratarChaveAcesso. The code must not be null.
            cell.AddElement(GerarCodigoDeBarras(writer, valePresente.acf_codigovalepresente));
            Paragraph chaveNfce = new Paragraph(TratarChaveAcesso(Convert.ToString(valePresente.acf_codigovalepresente)), new Font(FonteVale, 8, TextoRegular));
            chaveNfce.Alignment = Element.ALIGN_CENTER;
            cell.AddElement(chaveNfce);

            celula.AddElement(TextEmpresa);
            celula.AddElement(TextLogradouro);
            celula.AddElement(TextoBairro);
            celula.AddElement(TextoCidade);
            celula.AddElement(Enter);
            celula.AddElement(txtPessoa);
            celula.AddElement(txtParaPresenteado);
            celula.AddElement(txtDataEmissaoComprovante);
            celula.AddElement(txtValorPresente);

            table.AddCell(celula);

            table2.AddCell(cell);
            DocumentoPdf.Add(table);
            DocumentoPdf.Add(table2);
            DocumentoPdf.Close();
            // ToArray still returns the written bytes after Close, even when the stream has been
            // closed.
            return ms.ToArray();
        }

        /// <summary>
        /// Creates a Code 128 image of the given text. A null Font leaves out the human-readable
        /// line, which the callers print themselves, and the image is scaled to 10 points tall and
        /// centred.
        /// </summary>
        public iTextSharp.text.Image GerarCodigoDeBarras(PdfWriter writer, string codigoDeBarras)
        {
            Barcode128 code128 = new Barcode128();
            code128.CodeType = Barcode.CODE128;
            code128.Code = codigoDeBarras.ToString();
            code128.Font = null;
            // The content byte is bound to the document's writer so the image belongs to that PDF.
            PdfContentByte cb = new PdfContentByte(writer);
            Image img128 = code128.CreateImageWithBarcode(cb, null, null);
            img128.ScaleAbsoluteHeight(10);
            img128.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
            return img128;
        }

        /// <summary>
        /// Inserts a space after every four characters for display. After an insert at i, i grows
        /// by 4 and the loop adds 1, which lands just past the inserted space and the next four
        /// characters. For example, 123456789 becomes 1234 5678 9. The bound is read from the
        /// growing string on each pass.
        /// </summary>
        public string TratarChaveAcesso(string ChaveAcesso)
        {
            for (var i = 4; i <= ChaveAcesso.Length; i++)
            {
                ChaveAcesso = ChaveAcesso.Insert(i, " ");
                i = i + 4;
            }

            return ChaveAcesso;
        }

        /// <summary>
        /// Returns what is left on a voucher: its value minus the non-reversed movements. For
        /// example, a value of 150 with movements of 50 and 25 gives 75.
        /// </summary>
        public decimal BuscarSaldoValePresente(int codigoEmpresa, long codigoLocal, string valeId)
        {
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);

            // The voucher is looked up first by code within the company. Failing that, valeId is
            // taken as the numeric acf_id, a lookup with no company filter. A code that is neither
            // stored nor numeric makes Convert.ToInt64 throw FormatException.
            AntecipacaoClienteFornecedor dadosVale = repAntecipacao.Buscar(a => a.emp_id == codigoEmpresa && a.acf_codigovalepresente == valeId);
            if (dadosVale == null)
            {
                dadosVale = repAntecipacao.BuscarPorId(Convert.ToInt64(valeId));
            }

            AntecipacaoMovimentoRepository repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(_contexto);

            decimal valorMovimento = 0;
            // The not-found and reversed checks both throw, so callers never receive a balance for
            // such vouchers.
            if (dadosVale == null)
                throw new Exception("Vale Presente não encontrado");

            if (dadosVale.acf_estornado)
                throw new Exception("Vale Presente Estornado!");

            // The sum runs through the field repository's own context, not _contexto.
            valorMovimento = repositorioAntecipacaoMovimento.Consultar(mov => mov.acf_id == dadosVale.acf_id &&
                                                                  mov.anm_estornado == false).ToList().Sum(a => a.anm_valor);

            return dadosVale.acf_valor - valorMovimento;
        }

        /// <summary>
        /// Status: Metodo de requisição de dados via Syncro (Metodo funcional, porem por não ser 
        /// utilizado a View AntecipacaoClienteFornecedor não foi finalizada).
        /// </summary>
        public override Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            // Sync download of the company's advances: all rows, or only those changed after
            // dataSincro.
            AntecipacaoClienteFornecedorRepository repAntecipacaoClienteFornecedor = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // codigoLocal sits at index 1, so the date placeholder is {2}.
            parametros.Add(codigoLocal);
            var selectAntecipacaoClienteFornecedor = @"SELECT * FROM AntecipacaoClienteFornecedor
                            WHERE AntecipacaoClienteFornecedor.emp_id = {0}";

            if (dataSincro != null)
            {
                selectAntecipacaoClienteFornecedor += " AND AntecipacaoClienteFornecedor.data_sincro > {2}";
                parametros.Add(dataSincro);
            }

            Domain.DTO.PdvSincro.RetornoSincroDTO retornoAntecipacaoClienteFornecedor = new Domain.DTO.PdvSincro.RetornoSincroDTO();

            retornoAntecipacaoClienteFornecedor.dados = repAntecipacaoClienteFornecedor.ComandoSql(selectAntecipacaoClienteFornecedor, parametros);
            // total is fixed at 1 whatever the row count.
            retornoAntecipacaoClienteFornecedor.total = 1;

            return retornoAntecipacaoClienteFornecedor;
        }

        public AntecipacaoClienteFornecedor BuscarValePresente(long codigoLocal, string codigoValePresente)
        {
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(_contexto);
            // Matches on the code alone; neither codigoLocal nor a company narrows the search.
            return repAntecipacao.Buscar(a => a.acf_codigovalepresente == codigoValePresente);
        }

        /// <summary>
        /// Builds the customer credit receipt for the advance tied to a note. Without such an
        /// advance the stream stays empty and an empty array is returned. The layout is an optional
        /// logo, the company address, a title, the customer and CPF, the credit value, the date and
        /// time, the till number, a signature line and the barcode.
        /// </summary>
        public byte[] GerarComprovanteAntecipacao(long idNotaFiscal)
        {
            var dadosAntecipacao = repositorioAntecipacao.Buscar(acf => acf.ntf_id == idNotaFiscal);
            PessoaRepository repPessoa = new PessoaRepository(new MelbeTroContext());
            Pessoa pessoa = null;
            MemoryStream ms = new MemoryStream();

            if (dadosAntecipacao != null)
            {
                EmpresaRepository repositorioEmpresa = new EmpresaRepository(new MelbeTroContext());
                var dadosEmpresa = repositorioEmpresa.BuscarPorId(dadosAntecipacao.emp_id);

                LocalRepository repositorioLocal = new LocalRepository(new MelbeTroContext());
                var dadosLocal = repositorioLocal.BuscarPorId(dadosAntecipacao.loc_id.Value);

                LogradouroCidadeRepository repositorioLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
                var dadosLogradouroCidade = repositorioLogradouroCidade.BuscarPorId(dadosLocal.lcd_id);

                LogradouroRepository repositorioLogradouro = new LogradouroRepository(new MelbeTroContext());
                var dadosLogradouro = repositorioLogradouro.BuscarPorId(dadosLogradouroCidade.log_id);

                BairroRepository repositorioBairro = new BairroRepository(new MelbeTroContext());
                var dadosBairro = repositorioBairro.BuscarPorId(dadosLogradouroCidade.bai_id.Value);

                CidadeRepository repositorioCidade = new CidadeRepository(new MelbeTroContext());
                var dadosCidade = repositorioCidade.BuscarPorId(dadosLogradouroCidade.cid_id.Value);

                CepRepository repositorioCep = new CepRepository(new MelbeTroContext());
                var dadosCep = repositorioCep.BuscarPorId(dadosLogradouroCidade.cep_id.Value);

                EstadoRepository repositorioEstado = new EstadoRepository(new MelbeTroContext());
                var dadosEstado = repositorioEstado.BuscarPorId(dadosCidade.est_id);

                PessoaFisicaRepository repPessoaFisica = new PessoaFisicaRepository(new MelbeTroContext());
                // The customer's natural-person record supplies the CPF line; when it is absent,
                // the line prints with nothing after the label.
                PessoaFisica pessoaFis = repPessoaFisica.Buscar(pef => pef.pes_id == dadosAntecipacao.pes_id);

                PdvRepository repPdv = new PdvRepository(new MelbeTroContext());
                // The till number comes from a Pdv of the local. The local must have one, because
                // pdv is dereferenced below.
                Pdv pdv = repPdv.Buscar(pv => pv.loc_id == dadosLocal.loc_id);

                if (dadosAntecipacao.pes_id != null)
                {
                    pessoa = repPessoa.BuscarPorId(dadosAntecipacao.pes_id.Value);
                }

                DocumentoPdf = new Document(iTextSharp.text.PageSize.PenguinSmallPaperback);
                // Margins are uneven here (left 9, right 20, top 20, bottom 25), unlike the 20 on
                // every side of the voucher receipt.
                DocumentoPdf.SetMargins(9f, 20f, 20f, 25f);
                DocumentoPdf.AddCreationDate();
                PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, ms);
                DocumentoPdf.Open();

                PdfPTable table = new PdfPTable(1);
                table.SpacingBefore = 1;
                table.WidthPercentage = 73;
                table.DefaultCell.FixedHeight = 80;
                table.HorizontalAlignment = 0;
                // A built-in image used when the company logo cannot be read.
                string logo = "iVBORw0KGgoAAAANSUhEUgAAAFQAAAASCAYAAADFavmwAAAGLklEQVR4Ae1YeWwUZRSfiqhBjsghxoKK7W4ViUb+UDSoeBhFFA8QMWoQ1FRAK273CGoUBUXxIJIYkSggBGkY6lq73RnBAxJAooJGEI0QRI6ldI/lTrF063u73+z85nXa3T9M/7LJSzPf+963837f7x1vtLa2trx4g9FxFSGzzSEB08c6lAGhul6kO23vMzbmdP+L46EiaLwlASWJSiNPwBwl9szv0pf+PH2VFk7PLSjLG8+1bVKzO9j3olabmqB9tvc819+ate5MNzs67w2SEL3LWG1RrIc7oCHzOxdAj5dM0M9yMDlkhMSeh7sY0HfJqbYC0pTfrzcOKWL/cZKqdr9VG7+6kC29T1wLpyY6ACXQuhEwRxkgKV5/9EYnoGatQx80yroSUHJiWxEARYCdD6m1wqKAAdvKIm1btdrkbXnD8kBkGIAkxHjNmRrM/aCPl9Bfl4GpJ0vp5TPgyJ/ktL+drE6Mggt4z8mo5HiSERyu9LxZALNBXN5i1BNo4wj00SRP0fPvgqlfQ0EypiCIxMI1+eeguSkPpi9SKgBvcHOcQR44Xe9ZUjLrjP8W0Kae5Mwwm3WpBUUwegM4flibZb8TgXCxADQmbLcDe/e4XG4L2B4FQM2FCJQAuKWsUu+j8uwDgr2vIIieQHQCnbWWdCfUnn9INlC3MMZOGdHJtPY9C11cBJj/OK9ZUh4In29FD64P8ddfRs69rpx4tFMwF23pTntOgtNrnPpYD8GyX/O6FcneHMqgX+WSz+OgP4l58WcAqrm0sr4H/T9srRFQ9+YANd5EQMv90dG8zoDTswk6KRlPyByruolnYf0gFMV1aFMWMK9U71YFF7i7hBhGL78r50Tc23kBiw93ApaaLRg4XeTQV21d4hZh61c6LHYZvIysQoHXYrPT3KwcrIO1BS6dQGbQM+F+uYJmfAvrhxg0kvsZADhjreoSHpGA8jn4DiyeUMPN6jd1SEVzKNSuAUf3k+xzyOrktXaVTk+VgHHx4DxKz58IBm7XFid6AftmOmxXp2/I61bG+tNZ68XZc7LKMr85UuTP95XjM2B9h0snsJP3EfOmwdpJr98YarPOWAa5+AfF0LskoHTGYxYD84AGzQcVoI3W2qUhs0IWGSGnnaCklgi9qw3tW6bp+/qKCh8WgH1B/2tI1pAcE2fsY/usIU9DCCgziNc55ByMCTbcKfLsCuXwTmDhwuxlVBkDVKg2ywGABoPrJKDAwpkWUynXPl1WHfXihXBBYVZKUDDsREjv6BRMBq0mcWEHxSzWqS12GuHk5Vkb5UyNAzjfl+VWkaHnJqzoTkCjzzFjRK482kE/u63UX9+fz+WigoAS+Gcrm4ynum4w/Y+py3mJwH8CIqeK2yFwZBKF7iAUDkU7x6X7iJDekptw0n+IS5jWDsya1OACIJ4i2ZTNwUv3nOOYlDDMZF9JrFiF4YwgMdO8AeMeXBPSTCCs55QwZPLS/I9y9UZAmfnYntH7/GIxmuyXWp0G25EDC/NOrTw0sNOCRLlShKwvx7wD/eg5AbpDmq53Q1uVY7F3naHVNF6SbbP0pgt4JHX9TXQO+0roT6d2ANYpBkm2UZT3nvRUN1zP0xPnXNcetXJRdwSUQPtI2T6vLvErflb59y/Fzgi3QNCm7C5iRH1BsGok6D5GnSpkGO7zUG+FdCEhwKJ3i7z4Mm6QIQ3yI+sJhOGiL61G+3zOpIFAfDc4pmz+JklZ4Y6FjEDcan/1MibyhAJsW58Nfyl6cqgNSqoOQGnBjxgE0BTB3oADGDpfDgNFAcpjpYNhfvMOuQlHTZAPrG8A5PguWG8lqaPC9g4Do9JJK+XJ3uLMveIiNsKQ8bZaz6hUcIRbO3Ly0yIKxFxg2UFY3yoAGyYArRdfmI7jSFn0JCea8cxFPr2vC6DLXeb7SeJz3gm5Byr/b3ge5knoLGbAZ0S/sF/CiZ+cO1IQ0NrEfR2MlB86HKecyaMiAJpmFsLnQddLKiQM1jc8JSmJuG0iZ8ezHqU8GPE4wtpXfwW3UQTUAdX2UEgbP9HeeRWhBsg/yELDsIR+YxCMprejjlOGmniMgkIFQxWVEbhOII1pn2NT8517ktl3oHx6qzj3pmIB/Re6yqG5fC8+YQAAAABJRU5ErkJggg==";
                byte[] logobytes = Convert.FromBase64String(logo);
                float newWidth;
                float newHeight;
                // A dashed separator; the same paragraph object is added three times to the
                // receipt.
                Paragraph paragrafo1 = new Paragraph("-------------------------------------------------");
                paragrafo1.Alignment = 1;
                paragrafo1.SpacingBefore = 0f;
                paragrafo1.SetLeading(5f, 0f);

                // A logo is printed only when the company has image bytes. With none, no image row
                // is added and the text block becomes the first row.
                if (dadosEmpresa.emp_logo != null && dadosEmpresa.emp_logo.Length > 0)
                {
                    try
                    {
                        var base64Image = System.Convert.ToBase64String(dadosEmpresa.emp_logo);

                        // If the bytes are not an image iTextSharp can read, GetInstance throws
                        // and the catch prints the built-in image instead.
                        iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(dadosEmpresa.emp_logo);
                        newWidth = gif.Width;
                        newHeight = gif.Height;

                        // The final size comes from the image's own size: square images keep 88%
                        // and all others 75%, rounded. For example, 200×100 becomes 150×75 and
                        // 100×100 becomes 88×88.
                        double oldPercentageHeight = newHeight * 0.88;
                        double oldPercentageWidth = newWidth * 0.88;

                        // This first scaling is replaced by the final ScaleAbsolute below.
                        gif.ScaleAbsolute(120f, 40f);

                        //Aumenta a proporção da imagem de acordo com o tipo Jpeg ou Bitmap
                        //Numero imaior o tamanho aumenta 
                        //Numero menor o tamanho diminui
                        if (newWidth == newHeight)
                        {
                            oldPercentageHeight = newHeight * 0.88;
                            oldPercentageWidth = newWidth * 0.88;
                        }
                        else if (newHeight < newWidth)
                        {
                            oldPercentageHeight = newHeight * 0.75;
                            oldPercentageWidth = newWidth * 0.75;
                        }
                        else
                        {
                            oldPercentageHeight = newHeight * 0.75;
                            oldPercentageWidth = newWidth * 0.75;
                        }

                        // Values are rounded to whole points before the final scaling.
                        oldPercentageHeight = Math.Round(oldPercentageHeight);
                        oldPercentageWidth = Math.Round(oldPercentageWidth);

                        float newPercentageHeight = (float)oldPercentageHeight;
                        float newPercentageWidth = (float)oldPercentageWidth;
                        gif.ScaleAbsolute(newPercentageWidth, newPercentageHeight);
                        var cell = new PdfPCell(gif);
                        cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.Border = 0;
                        cell.Padding = 0f;
                        // Only the company logo gets 10 points of space below it; the fallback
                        // cell has no bottom padding.
                        cell.PaddingBottom = 10f;
                        table.AddCell(cell);

                    }
                    catch (Exception e)
                    {
                        // On the fallback path, the embedded image gets the same sizing rule.
                        iTextSharp.text.Image logotypeOfficial = iTextSharp.text.Image.GetInstance(logobytes);
                        newWidth = logotypeOfficial.Width;
                        newHeight = logotypeOfficial.Height;

                        double oldPercentageHeight = newHeight * 0.88;
                        double oldPercentageWidth = newWidth * 0.88;
                        logotypeOfficial.ScaleAbsolute(140f, 40f);

                        //Aumenta a proporção da imagem de acordo com o tipo Jpeg ou Bitmap
                        //Numero imaior o tamanho aumenta 
                        //Numero menor o tamanho diminui
                        if (newWidth == newHeight)
                        {
                            oldPercentageHeight = newHeight * 0.88;
                            oldPercentageWidth = newWidth * 0.88;
                        }
                        else if (newHeight < newWidth)
                        {
                            oldPercentageHeight = newHeight * 0.75;
                            oldPercentageWidth = newWidth * 0.75;
                        }
                        else
                        {
                            oldPercentageHeight = newHeight * 0.75;
                            oldPercentageWidth = newWidth * 0.75;
                        }

                        oldPercentageHeight = Math.Round(oldPercentageHeight);
                        oldPercentageWidth = Math.Round(oldPercentageWidth);

                        float newPercentageHeight = (float)oldPercentageHeight;
                        float newPercentageWidth = (float)oldPercentageWidth;
                        logotypeOfficial.ScaleAbsolute(newPercentageWidth, newPercentageHeight);
                        var cell = new PdfPCell(logotypeOfficial);
                        cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.Border = 0;
                        cell.Padding = 0f;
                        table.AddCell(cell);
                    }

                }

                var celula = new PdfPCell();

                Paragraph TextEmpresa = new Paragraph(dadosEmpresa.emp_razaosocial, new Font(FonteVale, 7, TextoNegrito));
                TextEmpresa.Alignment = Element.ALIGN_CENTER;
                Paragraph TextLogradouro = new Paragraph(dadosLogradouro.log_logradouro.Trim() + ", " + dadosLocal.loc_numeroestabelecimento, new Font(FonteVale, 7, TextoRegular));
                TextLogradouro.Alignment = Element.ALIGN_CENTER;
                Paragraph TextoBairro = new Paragraph(dadosBairro.bai_nome + " - " + dadosCep.cep_cep.CodigoCep, new Font(FonteVale, 7, TextoRegular));
                TextoBairro.Alignment = Element.ALIGN_CENTER;
                Paragraph TextoCidade = new Paragraph(dadosCidade.cid_descricao.Trim() + " - " + dadosEstado.est_sigla, new Font(FonteVale, 7, TextoRegular));
                TextoCidade.Alignment = Element.ALIGN_CENTER;
                Paragraph Enter = new Paragraph("");

                Paragraph Comprovante = new Paragraph("");
                Comprovante = new Paragraph("COMPROVANTE DE CRÉDITO DO CLIENTE", new Font(FonteVale, 9, TextoNegrito));
                Comprovante.Alignment = Element.ALIGN_CENTER;

                // pessoa?.pes_nome prints an empty name when the advance has no person.
                Paragraph NomePessoa = new Paragraph("Cliente: " + pessoa?.pes_nome, new Font(FonteVale, 8, TextoRegular));
                Paragraph Cpf = new Paragraph("CPF: " + pessoaFis?.pef_cpf.Numero, new Font(FonteVale, 8, TextoRegular));
                // The value is printed with the default decimal ToString of the server culture,
                // after a label padded with spaces.
                Paragraph TextValorCredito = new Paragraph("VALOR DO CRÉDITO R$:                                       " + dadosAntecipacao.acf_valor.ToString(), new Font(FonteVale, 8, TextoRegular));
                Paragraph TextCodigoBarra = null;

                PdfPTable table3 = new PdfPTable(1);
                table3.WidthPercentage = 73;
                table3.DefaultCell.FixedHeight = 80;
                table3.HorizontalAlignment = 1;
                table3.DefaultCell.Border = 0;
                var cell2 = new PdfPCell();
                cell2.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                // An advance with a code prints it as it is. Otherwise EditarCodigoValePresente
                // creates and stores one first, so generating the receipt can change the record.
                if (dadosAntecipacao.acf_codigovalepresente != null)
                {
                    cell2.AddElement(GerarCodigoDeBarras(writer, dadosAntecipacao.acf_codigovalepresente));
                    TextCodigoBarra = new Paragraph(TratarChaveAcesso(Convert.ToString(dadosAntecipacao.acf_codigovalepresente)),
                                                                                new Font(FonteVale, 8, TextoRegular));
                    TextCodigoBarra.Alignment = Element.ALIGN_CENTER;
                    cell2.AddElement(TextCodigoBarra);
                    cell2.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                }
                else
                {

                    var codigo = EditarCodigoValePresente(dadosAntecipacao.acf_id);
                    cell2.AddElement(GerarCodigoDeBarras(writer, codigo));
                    TextCodigoBarra = new Paragraph(TratarChaveAcesso(Convert.ToString(codigo)),
                                                                                new Font(FonteVale, 8, TextoRegular));
                    TextCodigoBarra.Alignment = Element.ALIGN_CENTER;
                    cell2.AddElement(TextCodigoBarra);
                    cell2.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                }




                // Prints the full launch date and time in 24-hour form, as dd/MM/yyyy HH:mm:ss.
                Paragraph TextDataHoraEmissao = new Paragraph("Data/Hora:                                        " +
                                                                                  dadosAntecipacao.acf_datalancamento.ToString("dd/MM/yyyy HH:mm:ss"),
                                                                                  new Font(FonteVale, 8, TextoRegular));
                Paragraph TextNumeroCaixa = new Paragraph("Caixa Nº:                                                                         " + pdv.pdv_numerocaixa.ToString(), new Font(FonteVale, 8, TextoRegular));
                Paragraph TextLinhaAssinatura = new Paragraph("_____________________________");
                TextLinhaAssinatura.Alignment = Element.ALIGN_CENTER;
                Paragraph TextOperador = new Paragraph("Assinatura do Operador", new Font(FonteVale, 8, TextoRegular));
                TextOperador.Alignment = Element.ALIGN_CENTER;

                celula.AddElement(TextEmpresa);
                celula.AddElement(TextLogradouro);
                celula.AddElement(TextoBairro);
                celula.AddElement(TextoCidade);
                celula.AddElement(paragrafo1);
                celula.AddElement(Comprovante);
                celula.AddElement(NomePessoa);
                celula.AddElement(Cpf);
                celula.AddElement(paragrafo1);
                celula.AddElement(TextValorCredito);
                celula.AddElement(paragrafo1);
                celula.AddElement(TextDataHoraEmissao);
                celula.AddElement(TextNumeroCaixa);
                celula.AddElement(TextLinhaAssinatura);
                celula.AddElement(TextOperador);
                // The text cell and the barcode cell are two rows of the same table, with the logo
                // row first when present.
                table.AddCell(celula);
                table.AddCell(cell2); //codigo barra
                DocumentoPdf.Add(table);
                DocumentoPdf.Close();
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Assigns and stores a code made of acf_id, loc_id and pes_id with no company prefix, then
        /// returns it. For example, 345, 1 and 67 give 345167. This differs from the eight-digit
        /// company prefix used when vouchers are created. The id must exist, because the returned
        /// code is read from the loaded record.
        /// </summary>
        public string EditarCodigoValePresente(long idValePresente)
        {
            AntecipacaoClienteFornecedorRepository repAntecipacao = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());
            AntecipacaoClienteFornecedor antecipacaoFornecedor = repAntecipacao.BuscarPorId(idValePresente);

            PdvAppService pdvApp = new PdvAppService(null);

            if (antecipacaoFornecedor != null)
            {
                // A null loc_id or pes_id contributes an empty string, so an advance with no
                // person and acf_id 345 at local 1 gets 3451.
                antecipacaoFornecedor.SetAcf_CodigoValePresente(antecipacaoFornecedor.acf_id.ToString()
                                                                       + antecipacaoFornecedor.loc_id.ToString()
                                                                       + antecipacaoFornecedor.pes_id.ToString());
                repAntecipacao.Editar(antecipacaoFornecedor);
                repAntecipacao.Commit();
            }

            return antecipacaoFornecedor.acf_codigovalepresente;
        }

        /// <summary>
        /// Marks the note's advance as reversed, then reverses the note's movements through
        /// AntecipacaoMovimentoAppService. Returns true on success; any exception, including First
        /// finding no advance for the note, yields false.
        /// </summary>
        public bool EstornaAntecipacaoClienteFornecedor(long idNotaFiscal)
        {
            try
            {
                AntecipacaoClienteFornecedorRepository repAntecipacaoClienteFornecedor = new AntecipacaoClienteFornecedorRepository(new MelbeTroContext());


                // Only the first advance linked to the note is marked, and any others with the
                // same ntf_id stay unchanged.
                var dadosAntecipacaoClienteFornecedor = repAntecipacaoClienteFornecedor
                                                                                  .Consultar(ant => ant.ntf_id == (long?)idNotaFiscal)
                                                                                  .First();

                if (dadosAntecipacaoClienteFornecedor != null)
                {
                    // Once reversed, an advance is left out of ListarAntecipacao by person and
                    // makes BuscarSaldoValePresente throw.
                    dadosAntecipacaoClienteFornecedor.acf_estornado = true;
                    repAntecipacaoClienteFornecedor.Editar(dadosAntecipacaoClienteFornecedor);
                    repAntecipacaoClienteFornecedor.Commit();

                    var repmovanti = new AntecipacaoMovimentoAppService();
                    // This runs after the advance has been committed, so the flag stays set even
                    // if this step fails and the method returns false.
                    repmovanti.EstornaMoEstornarMovimentoAntecipacao((long?)idNotaFiscal);


                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is swallowed, and callers see only false.
                return false;
            }

        }

        /// <summary>
        /// Counts advances for paging, using the same company, date and flag rules as the listings.
        /// When ehValePresente is true it counts gift vouchers; when false or null it counts the
        /// rest. The text filter here matches only the person's name.
        /// </summary>
        public int TotalRegistros(long codigoEmpresa, long codigoLocal, string filtro = null,
                                                                        DateTime? dataInicial = null,
                                                                        DateTime? dataFinal = null,
                                                                        bool? ehValePresente = false)
        {
            var repNroRegistrados = new MelbeTro.Data.Repositories.RepositoryBase<Domain.DTO.NroRegistrosDTO>(new MelbeTro.Data.Context.MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // codigoLocal is at index 1, so the filter is {2} and the dates take the next indexes
            // by count.
            parametros.Add(codigoLocal);

            string select = @"select count(antecipacaoclientefornecedor) as TotalRegistros
                        from antecipacaoclientefornecedor
                        left join Pessoa on (Pessoa.pes_id = AntecipacaoClienteFornecedor.pes_id)
                        left join FormaPagamento on (FormaPagamento.fpg_id = AntecipacaoClienteFornecedor.fpg_id)
                        left join CondicaoPagamento on (CondicaoPagamento.cpg_id = AntecipacaoClienteFornecedor.cpg_id)
                        where AntecipacaoClienteFornecedor.emp_id = {0} ";


            // A null flag falls to the else branch, the same as false.
            if (ehValePresente != null && ehValePresente == true)
            {
                select += " and AntecipacaoClienteFornecedor.acf_valepresente = true";
            }
            else
            {
                select += " and AntecipacaoClienteFornecedor.acf_valepresente = false";
            }

            if (!string.IsNullOrEmpty(filtro))
            {

                parametros.Add("%" + filtro + "%");
                select = select + " and Pessoa.pes_nome ilike {2}";
            }

            if (dataInicial != null)
            {
                parametros.Add(dataInicial);
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date)" + " >= cast({" + (parametros.Count - 1) + "} as date)";
            }
            if (dataFinal != null)
            {
                parametros.Add(dataFinal);
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date)" + " <= cast({" + (parametros.Count - 1) + "} as date)";
            }

            // The count query returns a single row, which First reads.
            var retorno = repNroRegistrados.ComandoSql(select, parametros).First();

            return retorno.TotalRegistros;

        }

        /// <summary>
        /// Lists the company's non-gift advances with the used amount and balance from
        /// F_ValorPagoAntecipacao. It takes an optional name filter, a date range, an ordering and
        /// paging.
        /// </summary>
        public IQueryable<AntecipacaoClienteFornecedorDTO> ListarAntecipacao(long codigoEmpresa, long codigoLocal,
                                                                                                    string filtro = null,
                                                                                                    string ordem = null,
                                                                                                    DateTime? dataInicial = null,
                                                                                                    DateTime? dataFinal = null,
                                                                                                    int? pagina = null,
                                                                                                    long? nroRegistros = null)
        {
            var repositorio = new MelbeTro.Data.Repositories.RepositoryBase<AntecipacaoClienteFornecedorDTO>(new MelbeTro.Data.Context.MelbeTroContext());
            List<object> parametros = new List<object>();
            // Only the company is a parameter, so the first optional one is {1}. For example, the
            // filter is {1} and the start date {2}.
            parametros.Add(codigoEmpresa);

            string select = @"select AntecipacaoClienteFornecedor.emp_id, AntecipacaoClienteFornecedor.loc_id, AntecipacaoClienteFornecedor.pes_id, Pessoa.pes_nome,
                            AntecipacaoClienteFornecedor.acf_datalancamento,AntecipacaoClienteFornecedor.acf_datavalidade, AntecipacaoClienteFornecedor.acf_valor,
                            AntecipacaoClienteFornecedor.acf_id, FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, CondicaoPagamento.cpg_id, CondicaoPagamento.cpg_descricao,
	                        F_ValorPagoAntecipacao(AntecipacaoClienteFornecedor.acf_id) as ValorUtilizado,
                            (AntecipacaoClienteFornecedor.acf_valor - F_ValorPagoAntecipacao(AntecipacaoClienteFornecedor.acf_id)) as SaldoAntecipacao
                        from antecipacaoclientefornecedor
                        left join Pessoa on (Pessoa.pes_id = AntecipacaoClienteFornecedor.pes_id)
                        left join FormaPagamento on (FormaPagamento.fpg_id = AntecipacaoClienteFornecedor.fpg_id)
                        left join CondicaoPagamento on (CondicaoPagamento.cpg_id = AntecipacaoClienteFornecedor.cpg_id)
                        where AntecipacaoClienteFornecedor.emp_id = {0}
                            and AntecipacaoClienteFornecedor.acf_valepresente = false";

            if (!string.IsNullOrEmpty(filtro))
            {

                parametros.Add("%" + filtro + "%");
                select = select + " and Pessoa.pes_nome ilike {" + (parametros.Count - 1) + "}";
            }

            if (dataInicial != null)
            {
                parametros.Add(dataInicial);
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date)" + " >= cast({" + (parametros.Count - 1) + "} as date)";
            }
            if (dataFinal != null)
            {
                parametros.Add(dataFinal);
                select = select + " and cast(AntecipacaoClienteFornecedor.acf_datalancamento as date)" + " <= cast({" + (parametros.Count - 1) + "} as date)";
            }
            // ordem is a direction sign followed by a column name: '-' means descending and any
            // other first character ascending. The column part must match the identifier pattern
            // before it is appended; otherwise no ORDER BY is added. A one-character ordem leaves
            // an empty column part, which fails the test.
            if (!string.IsNullOrEmpty(ordem) && System.Text.RegularExpressions.Regex.IsMatch(ordem.Substring(1, ordem.Length - 1), @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
            {
                // Launch date descending always sorts first, so the requested column only orders
                // rows with the same launch time. For example, -pes_nome gives ORDER BY
                // acf_datalancamento desc, pes_nome DESC.
                select = select + " ORDER BY AntecipacaoClienteFornecedor.acf_datalancamento desc" + "," + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Paging applies only with a valid ordem and both values set. Pages start at 1, so
                // page 3 with 20 rows gives OFFSET 40 ROWS FETCH NEXT 20 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    select += " OFFSET " + ((long)(pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            return repositorio.ComandoSql(select, parametros);
        }

        /// <summary>
        /// Records a plain advance with only the person, value and observation, launched now, with
        /// type 2, not a gift, and with no code, note, payment method or financial posting.
        /// </summary>
        public void IncluirAntecipacaoSemMovimentacao(int codigoEmpresa, long codigoLocal, AntecipacaoClienteFornecedorDTO antecipacao)
        {
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    // The repository gets a new context of its own rather than
                    // unitOfWork.contexto, so Salvar writes the insert through that context.
                    var repAntecipacao = new Data.Repositories.RepositoryBase<AntecipacaoClienteFornecedor>(new Data.Context.MelbeTroContext());
                    AntecipacaoClienteFornecedor antecipa = new AntecipacaoClienteFornecedor(codigoEmpresa,
                                                                     codigoLocal,
                                                                    antecipacao.pes_id,
                                                                    2,
                                                                    DateTime.Now.ToLocalTime(),
                                                                    null,
                                                                    null,
                                                                    false,
                                                                    null,
                                                                    antecipacao.acf_valor,
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    null,
                                                                     antecipacao.acf_observacao,
                                                                     null,
                                                                     null
                                                                     );


                    repAntecipacao.Inserir(antecipa);
                    repAntecipacao.Salvar();
                    unitOfWork.Commit();
                }
                catch (Exception ex)
                {
                    // On failure the unit is rolled back and the exception is passed on.
                    unitOfWork.Rollback();
                    throw ex;
                }
            }

        }



    }
}
