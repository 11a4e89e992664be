/*
 * Computes the prorated value of a returned item, writes a monthly devolution log, prints a
 * non-fiscal customer credit receipt for an invoice, and removes the referenced-note records of an
 * invoice. ValorDevolvidoItem reads its fields through ValorCampo, which turns missing or null
 * entries into zero. ImprimirComprovanteCredito resolves the till, location, company and customer
 * from the local database. It then finds the credit row tied to the invoice, builds a list of
 * spooler lines and sends them to the non-fiscal printer in one call. CancelarDadosDevolucao reads
 * the NfeCteReferenciada rows of the invoice, deletes their items and then each row, and returns
 * the rows it read.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class NotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// The unit price is multiplied by the remaining quantity, while discount, other charges,
        /// freight and insurance are scaled by fator = remaining / original. For example, original
        /// 4, remaining 2, unit 10, discount 4 and freight 2 give fator 0.5 and 10*2 - 4*0.5 +
        /// 2*0.5 = 19.
        /// </summary>
        private static decimal ValorDevolvidoItem(
            System.Collections.Generic.IDictionary<string, object> itemPdv)
        {
            decimal qtdeOriginal = ValorCampo(itemPdv, "qtdeOriginal");
            decimal qtdeRestante = ValorCampo(itemPdv, "qtdeRestante");
            // When the original quantity is zero or negative, fator falls back to 1, so the full
            // discount and charges are applied instead of dividing by zero.
            decimal fator = qtdeOriginal > 0 ? qtdeRestante / qtdeOriginal : 1m;

            return ValorCampo(itemPdv, "nfi_valorunitario") * qtdeRestante
                   - ValorCampo(itemPdv, "nfi_valordesconto") * fator
                   + ValorCampo(itemPdv, "nfi_valoroutros") * fator
                   + ValorCampo(itemPdv, "nfi_valorfrete") * fator
                   + ValorCampo(itemPdv, "nfi_valorseguro") * fator;
        }
        /// <summary>
        /// A missing key or a null value yields 0. Any other value goes through Convert.ToDecimal,
        /// which throws when the value cannot be converted, for example a non-numeric string.
        /// </summary>
        private static decimal ValorCampo(
            System.Collections.Generic.IDictionary<string, object> item, string campo)
        {
            object valor;

            if (!item.TryGetValue(campo, out valor) || valor == null)
            {
                return 0m;
            }

            return System.Convert.ToDecimal(valor);
        }
        /// <summary>
        /// Each entry is one line with the timestamp, the stage in brackets and the content,
        /// appended to a file named per month as devolucao_yyyyMM.txt.
        /// </summary>
        private static void RegistrarLogDevolucao(string etapa, string conteudo)
        {
            try
            {
                string pastaLog = @"c:\newpdv\log";
                // CreateDirectory does nothing when the folder already exists, so it can run on
                // every call.
                Directory.CreateDirectory(pastaLog);

                string mensagem =
                    DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")
                    + " [" + etapa + "] "
                    + conteudo
                    + Environment.NewLine;

                File.AppendAllText(
                    Path.Combine(pastaLog, "devolucao_" + DateTime.Now.ToString("yyyyMM") + ".txt"),
                    mensagem);
            }
            catch
            {
                // Log não pode interromper a devolução.
            }
        }
        /// <summary>
        /// No receipt is printed when no credit row matches the invoice (and the customer, when one
        /// is resolved).
        /// </summary>
        public void ImprimirComprovanteCredito(
            int? idCliente,
            int idNotaFiscal)
        {
            // Recuperar localizacao do caixa
            var repDados = new RepositorioBase<Pdv>(new BancoDados());
            var repLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var repEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            // The first Pdv row is taken as this till; First throws if the table is empty.
            var caixa = repDados.ListarTodos().First();
            var local = repLocal.BuscarPorId(caixa.loc_id);
            var empresa = repEmpresa.BuscarPorId(caixa.emp_id);
            var cnpj = new CNPJ(local.loc_cnpj);
            var repCliente = new RepositorioBase<Cliente>(new BancoDados());
            long? idPessoa = null;
            Cliente cliente = null;
            NotaFiscal notaFiscal = null;
            string sql;
            List<AntecipacaoClienteFornecedor> notas;

            if (idCliente.HasValue)
            {
                // idCliente is compared with the customer's pes_id, not with Cliente.Id.
                long? codigoPessoa = System.Convert.ToInt64(idCliente.Value);
                cliente = repCliente.Buscar(cli => cli.pes_id == codigoPessoa);
            }

            if (cliente != null)
            {
                idPessoa = cliente.pes_id;
            }
            else
            {
                // Verifica se o cupom fiscal e do cliente
                long id = System.Convert.ToInt64(idNotaFiscal);
                var repNf = new RepositorioBase<NotaFiscal>(new BancoDados());
                notaFiscal = repNf.BuscarPorId(id);

                if (notaFiscal.ClienteId != null)
                {
                    cliente = repCliente.Buscar(cli => cli.Id == notaFiscal.ClienteId);
                    idPessoa = cliente.pes_id;
                }
            }

            // Recuperar notas de credito do cliente geradas para o cupom desta devolução
            var repCreditoCliente = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            // The query selects the credit rows whose ntf_id is the invoice id; both ids are
            // integers concatenated into the SQL text.
            sql =
                @" Select * 
                            from AntecipacaoClienteFornecedor 
                            where ntf_id = " + idNotaFiscal.ToString();
            // The person filter is added only when a customer was resolved; otherwise any credit
            // recorded for the invoice matches.
            if (cliente != null)
            {
                sql += @" and pes_id = " + idPessoa.ToString();
            }

            notas = repCreditoCliente.ComandoSql(sql).ToList();


            // Only the first matching credit is printed, even if the query returns several.
            if (notas.FirstOrDefault() != null)
            {
                AntecipacaoClienteFornecedor credito =
                    notas.First();

                List<Util.LinhaImpressaoSpooler> linhasCreditoNF = new List<LinhaImpressaoSpooler>();

                Image imgLogo = null;
                // Atribuir a logo ao cabeçalho, caso exista.
                if (local.loc_logo != null)
                {
                    if (local.loc_logo.Length > 0)
                    {
                        try
                        {
                            imgLogo = Image.FromStream(new MemoryStream(local.loc_logo));
                            linhasCreditoNF.Add(new LinhaImpressaoSpooler(imgLogo));
                        }
                        catch (Exception)
                        {
                            imgLogo = null;
                        }
                    }
                }
                else if (empresa.emp_logo != null)
                {
                    if (empresa.emp_logo.Length > 0)
                    {
                        try
                        {
                            imgLogo = Image.FromStream(new MemoryStream(empresa.emp_logo));
                            linhasCreditoNF.Add(new LinhaImpressaoSpooler(imgLogo));
                        }
                        catch (Exception)
                        {
                            imgLogo = null;
                        }
                    }
                }

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
                linhasCreditoNF.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
                linhasCreditoNF.Add(new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro
                    + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler());

                linhasCreditoNF.Add(new LinhaImpressaoSpooler("COMPROVANTE DE CRÉDITO DO CLIENTE"));

                // The customer name is left blank when no customer was resolved for the credit.
                linhasCreditoNF.Add(new LinhaImpressaoSpooler("Cliente: " + (cliente != null ? cliente.pes_nome : "")
                    , null
                    , StringFormatFlags.DisplayFormatControl));

                // The CPF is preferred over the CNPJ; a customer with neither, or no customer at
                // all, gets no document line.
                if (cliente != null && !string.IsNullOrEmpty(cliente.pef_cpf))
                {
                    CPF cpfCliente =
                        new CPF(cliente.pef_cpf);

                    linhasCreditoNF.Add(new LinhaImpressaoSpooler("CPF: "
                        + cpfCliente.RetornaCpfFormatado()
                        , null
                        , StringFormatFlags.DisplayFormatControl));
                }
                else if (cliente != null && !string.IsNullOrEmpty(cliente.pej_cnpj))
                {
                    CNPJ cnpjCliente =
                        new CNPJ(cliente.pej_cnpj);

                    linhasCreditoNF.Add(new LinhaImpressaoSpooler("CNPJ: "
                        + cnpjCliente.RetornaCnpjFormatado()
                        , null
                        , StringFormatFlags.DisplayFormatControl));
                }

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));

                // Each label line here is created with NoClip and a trailing false argument, and
                // is followed by its value line created with DirectionRightToLeft. The same
                // pattern repeats for date/time, till number and operator.
                linhasCreditoNF.Add(new LinhaImpressaoSpooler(
                    "VALOR DO CRÉDITO R$:"
                    , null
                    , StringFormatFlags.NoClip
                    , null
                    , false));

                // The credit amount is formatted with two decimal places by ValorHelper.
                linhasCreditoNF.Add(
                                new LinhaImpressaoSpooler(
                                    ValorHelper.RetornarFormatado(credito.acf_valor, 2)
                                    , null
                                    , StringFormatFlags.DirectionRightToLeft));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));


                // The barcode content is the credit's acf_codigovalepresente field.
                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.CODIGO_BARRAS
                    , credito.acf_codigovalepresente));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(
                                                "Data/Hora:"
                                                , null
                                                , StringFormatFlags.NoClip
                                                , null
                                                , false));

                linhasCreditoNF.Add(
                                new LinhaImpressaoSpooler(
                                    DataHelpers.RetornaDataHoraInvertida(DateTime.Now)
                                    , null
                                    , StringFormatFlags.DirectionRightToLeft));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(
                                                "Caixa Nº:"
                                                , null
                                                , StringFormatFlags.NoClip
                                                , null
                                                , false));

                linhasCreditoNF.Add(
                                new LinhaImpressaoSpooler(
                                    caixa.NroCaixa.ToString()
                                    , null
                                    , StringFormatFlags.DirectionRightToLeft));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(
                                                "Operador do Caixa:"
                                                , null
                                                , StringFormatFlags.NoClip
                                                , null
                                                , false));

                // The operator name comes from the logged-in user held in Program.DadosLogin.
                linhasCreditoNF.Add(
                            new LinhaImpressaoSpooler(
                                Program.DadosLogin.nome
                                , null
                                , StringFormatFlags.DirectionRightToLeft));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));

                // Three empty lines leave blank space above the operator signature label.
                linhasCreditoNF.Add(new LinhaImpressaoSpooler(""));
                linhasCreditoNF.Add(new LinhaImpressaoSpooler(""));
                linhasCreditoNF.Add(new LinhaImpressaoSpooler(""));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.SPAN));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler("Assinatura do Operador"));

                linhasCreditoNF.Add(new LinhaImpressaoSpooler());

                ImpressaoNaoFiscalSpooler impressora = new ImpressaoNaoFiscalSpooler();

                // Nothing reaches the printer until the whole line list is built.
                impressora.Imprimir(linhasCreditoNF);
            }
        }
        /// <summary>
        /// Deletes the referenced-note rows and their items for the given invoice and returns the
        /// rows as they were read before deletion.
        /// </summary>
        public List<MelbeTro.Data.Local.Entidades.NfeCteReferenciada> CancelarDadosDevolucao(
            long notaFiscalId)
        {
            var repNotaReferenciada = new RepositorioBase<NfeCteReferenciada>(new BancoDados());

            List<NfeCteReferenciada> notasReferenciadas =
                new List<NfeCteReferenciada>();

            // Rows are selected by the invoice id in ntf_id.
            notasReferenciadas =
                repNotaReferenciada.Consultar<NfeCteReferenciada>(n => n.ntf_id == notaFiscalId).ToList();

            foreach (var nfr in notasReferenciadas)
            {
                var repNotaReferenciadaExcluir =
                    new RepositorioBase<NfeCteReferenciada>(new BancoDados());

                // Each row is re-read by Id through its own repository, and that fetched instance
                // is the one passed to Deletar.
                var notaReferenciada =
                    repNotaReferenciadaExcluir.BuscarPorId(nfr.Id);

                // Deletar itens da nota referenciada
                var repNotaReferenciadaItem =
                    new RepositorioBase<NfeCteReferenciadaItem>(new BancoDados());

                // Items are selected by ntf_id, which equals notaFiscalId for every row, not by
                // the referenced row's Id. The first iteration therefore removes all items of the
                // invoice, and later iterations find none.
                foreach (var i in repNotaReferenciadaItem.Consultar<NfeCteReferenciadaItem>(i => i.ntf_id == nfr.ntf_id).ToList())
                {
                    var notaReferenciadaItem =
                        repNotaReferenciadaItem.BuscarPorId(i.Id);

                    repNotaReferenciadaItem.Deletar(notaReferenciadaItem);
                }

                // The parent row is deleted only after its items.
                repNotaReferenciada.Deletar(notaReferenciada);
            }

            // The returned list holds the entities loaded before the deletes, so the caller can
            // see which references were removed.
            return notasReferenciadas;

        }
    }
}
