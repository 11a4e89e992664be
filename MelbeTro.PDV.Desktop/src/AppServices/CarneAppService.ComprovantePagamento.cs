/*
 * Builds and prints a non-fiscal receipt for one received installment payment. It reads the first
 * PDV row with its location and company from the local database, then adds LinhaImpressaoSpooler
 * entries to a list in print order: logo, company header and address, client and document,
 * installment, payment method and condition, amount, date/time, register number and operator. The
 * list is passed in one call to ImpressaoNaoFiscalSpooler.Imprimir. The payment data is a dynamic
 * object, so its member names and casts are resolved only at runtime.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using MelbeTro.PDV.Desktop.Enums;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        public void ImprimirComprovantePagamento(dynamic dadosPagamento)
        {
            // Each repository gets its own BancoDados instance.
            var repPDV = new RepositorioBase<Pdv>(new BancoDados());
            var repLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var repEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            // Uses the first PDV row returned; First throws InvalidOperationException if the table
            // is empty, before anything is printed.
            var pdv = repPDV.ListarTodos().First();
            var local = repLocal.BuscarPorId(pdv.loc_id);
            var empresa = repEmpresa.BuscarPorId(pdv.emp_id);
            var cnpj = new CNPJ(local.loc_cnpj);

            var linhas = new List<LinhaImpressaoSpooler>();

            // se tiver logotipo para este local, usa ele no cabecalho do cupom
            Image logotipo;
            // The location logo takes precedence: whenever loc_logo is non-null, even if it is
            // empty, the company logo is not considered.
            if (local.loc_logo != null)
            {
                if (local.loc_logo.Length > 0)
                {
                    // Bytes that Image.FromStream cannot decode are skipped, and the receipt
                    // prints without a logo instead of failing.
                    try
                    {
                        logotipo = Image.FromStream(new MemoryStream(local.loc_logo));
                        linhas.Add(new LinhaImpressaoSpooler(logotipo));
                    }
                    catch (Exception)
                    {
                        logotipo = null;
                    }
                }
            }
            else if (empresa.emp_logo != null && empresa.emp_logo.Length > 0)
            {
                // Reached only when the location has no logo array at all.
                try
                {
                    logotipo = Image.FromStream(new MemoryStream(empresa.emp_logo));
                    linhas.Add(new LinhaImpressaoSpooler(logotipo));
                }
                catch (Exception)
                {
                    logotipo = null;
                }
            }


            linhas.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            // The location's trade name wins, and the company's trade name is printed only when
            // the location's is null or empty.
            if (!String.IsNullOrEmpty(local.loc_nomefantasia))
            {
                linhas.Add(new LinhaImpressaoSpooler(local.loc_nomefantasia));
            }
            else
            {
                linhas.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
            }
            linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            linhas.Add(new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));
            linhas.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));
            linhas.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Tracejado));
            linhas.Add(new LinhaImpressaoSpooler());
            linhas.Add(new LinhaImpressaoSpooler("COMPROVANTE DE RECEBIMENTO"));
            
            // The client line is split by QuebrarPalavras, and each piece's Value is printed as
            // its own line so long names fit the receipt width.
            foreach (var linhacliente in DataHelpers.QuebrarPalavras("Cliente: " + (string)dadosPagamento.cliente))
            {
                linhas.Add(new LinhaImpressaoSpooler(linhacliente.Value, drawStyle: StringFormatFlags.DisplayFormatControl));
            }

            linhas.Add(new LinhaImpressaoSpooler());
            // CPF is checked first, so a payment carrying both prints only the CPF; with neither,
            // no document line is printed.
            if (!String.IsNullOrEmpty((string)dadosPagamento.cpf))
            {
                var cpf = new CPF((string)dadosPagamento.cpf);
                linhas.Add(new LinhaImpressaoSpooler("CPF: " + cpf.RetornaCpfFormatado(), drawStyle: StringFormatFlags.DisplayFormatControl));
            }
            else if (!String.IsNullOrEmpty((string)dadosPagamento.cnpj))
            {
                var cnpjcliente = new CNPJ((string)dadosPagamento.cnpj);
                linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpjcliente.RetornaCnpjFormatado(), drawStyle: StringFormatFlags.DisplayFormatControl));
            }

            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Tracejado));
            linhas.Add(new LinhaImpressaoSpooler("PARCELA"));
            // Both values come from the dynamic payload and are concatenated as they arrive, with
            // no formatting.
            linhas.Add(new LinhaImpressaoSpooler("Documento: " + dadosPagamento.cpr_numerodocumento + " Parcela: " + dadosPagamento.prc_numeroparcela, drawStyle: StringFormatFlags.DisplayFormatControl));
            // The amount appears here under PARCELA and again in the VALOR PAGO section below,
            // both with two decimals.
            linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado((decimal)dadosPagamento.valorPago, 2), drawStyle: StringFormatFlags.DirectionRightToLeft));
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Tracejado));
            // Labels use DisplayFormatControl and the value on the following line uses
            // DirectionRightToLeft, giving label/value pairs.
            linhas.Add(new LinhaImpressaoSpooler("Forma de Pagamento:", drawStyle: StringFormatFlags.DisplayFormatControl));
            linhas.Add(new LinhaImpressaoSpooler(dadosPagamento.formaPagamento, drawStyle: StringFormatFlags.DirectionRightToLeft));

            dynamic condicaoPagamento = dadosPagamento.condicaoPagamento;
            // The payment condition is optional; when it is null the whole section, label
            // included, is omitted.
            if (condicaoPagamento != null)
            {
                linhas.Add(new LinhaImpressaoSpooler("Condição de Pagamento:", drawStyle: StringFormatFlags.DisplayFormatControl));
                linhas.Add(new LinhaImpressaoSpooler(condicaoPagamento, drawStyle: StringFormatFlags.DirectionRightToLeft));
            }

            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Tracejado));
            linhas.Add(new LinhaImpressaoSpooler("VALOR PAGO R$:", drawStyle: StringFormatFlags.DisplayFormatControl));
            decimal valorPago = (decimal)dadosPagamento.valorPago;
            linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorPago, 2), drawStyle: StringFormatFlags.DirectionRightToLeft));

            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Tracejado));
            linhas.Add(new LinhaImpressaoSpooler("Data/Hora:", drawStyle: StringFormatFlags.DisplayFormatControl));
            // The timestamp is the moment of printing, not a time taken from the payment data.
            linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(DateTime.Now), drawStyle: StringFormatFlags.DirectionRightToLeft));

            linhas.Add(new LinhaImpressaoSpooler("Caixa Nº:", drawStyle: StringFormatFlags.DisplayFormatControl));
            // Register number comes from the same PDV row used for the header.
            linhas.Add(new LinhaImpressaoSpooler(pdv.NroCaixa.ToString(), drawStyle: StringFormatFlags.DirectionRightToLeft));
            linhas.Add(new LinhaImpressaoSpooler("Operador do Caixa:", drawStyle: StringFormatFlags.DisplayFormatControl));
            // Operator name is taken from the current login, not from the payment data.
            linhas.Add(new LinhaImpressaoSpooler(Program.DadosLogin.nome, drawStyle: StringFormatFlags.DirectionRightToLeft));

            // Trailing blank line after the last pair, before the list is sent.
            linhas.Add(new LinhaImpressaoSpooler());
            var impressao = new ImpressaoNaoFiscalSpooler();
            // Nothing reaches the printer until this call; all lines above are only collected.
            impressao.Imprimir(linhas);
        }
    }
}
