// Stand-in for Boleto.Net (BoletoNet.ArquivoRemessa): writes the remittance file of a bank in the FEBRABAN CNAB 240 layout
// (file header, batch header, segments P, Q and R per boleto, batch and file trailers) or in the CNAB 400 layout (header,
// one detail per boleto, trailer), 240/400-character lines ending in CR LF, without accents, in upper case.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BoletoNet
{
    public enum TipoArquivo
    {
        CNAB240,
        CNAB400
    }

    public class ArquivoRemessa
    {
        public ArquivoRemessa(TipoArquivo tipoArquivo)
        {
            TipoArquivo = tipoArquivo;
        }

        public TipoArquivo TipoArquivo { get; private set; }

        /// <summary>Escreve o arquivo no fluxo (que continua aberto) e devolve o número de linhas escritas.</summary>
        public int GerarArquivoRemessa(string numeroConvenio, IBanco banco, Cedente cedente, Boletos boletos, Stream arquivo, int numeroArquivoRemessa)
        {
            var escritor = new StreamWriter(arquivo, Encoding.ASCII, 1024, true) { NewLine = "\r\n" };
            // Every bank gets the one fixed layout built below, apart from a single bank-code
            // check in CNAB 400. Boleto.Net instead has the IBanco implementation produce each
            // bank's own header, detail and trailer records.
            var linhas = TipoArquivo == TipoArquivo.CNAB240
                ? GerarCnab240(numeroConvenio, banco, cedente, boletos, numeroArquivoRemessa)
                : GerarCnab400(numeroConvenio, banco, cedente, boletos, numeroArquivoRemessa);

            foreach (var linha in linhas)
                escritor.WriteLine(linha);

            escritor.Flush();
            return linhas.Length;
        }

        private static string[] GerarCnab240(string convenio, IBanco banco, Cedente cedente, Boletos boletos, int numeroRemessa)
        {
            var linhas = new System.Collections.Generic.List<string>();
            var agora = DateTime.Now;
            var conta = cedente.ContaBancaria;
            var codigoBanco = banco.Codigo.ToString("000");
            var inscricao = Modulos.Numeros(cedente.CPFCNPJ);
            var tipoInscricao = inscricao.Length > 11 ? "2" : "1";

            var header = new Registro(240);
            header.Num(1, 3, codigoBanco).Num(4, 7, "0").Texto(8, 8, "0").Texto(18, 18, tipoInscricao).Num(19, 32, inscricao)
                  .Texto(33, 52, convenio).Num(53, 57, conta.Agencia).Texto(58, 58, conta.DigitoAgencia).Num(59, 70, conta.Conta)
                  .Texto(71, 71, conta.DigitoConta).Texto(73, 102, cedente.Nome).Texto(103, 132, banco.Nome).Texto(143, 143, "1")
                  .Num(144, 151, agora.ToString("ddMMyyyy")).Num(152, 157, agora.ToString("HHmmss")).Num(158, 163, numeroRemessa.ToString())
                  .Num(164, 166, "084").Num(167, 171, "0");
            linhas.Add(header.ToString());

            var lote = new Registro(240);
            lote.Num(1, 3, codigoBanco).Num(4, 7, "1").Texto(8, 8, "1").Texto(9, 9, "R").Num(10, 11, "1").Num(14, 16, "042")
                .Texto(18, 18, tipoInscricao).Num(19, 33, inscricao).Texto(34, 53, convenio).Num(54, 58, conta.Agencia)
                .Texto(59, 59, conta.DigitoAgencia).Num(60, 71, conta.Conta).Texto(72, 72, conta.DigitoConta).Texto(74, 103, cedente.Nome)
                .Num(184, 191, numeroRemessa.ToString()).Num(192, 199, agora.ToString("ddMMyyyy")).Num(200, 207, "0");
            linhas.Add(lote.ToString());

            int sequencia = 0;
            decimal total = 0;

            foreach (var boleto in boletos)
            {
                var ocorrencia = boleto.Remessa != null && !string.IsNullOrEmpty(boleto.Remessa.CodigoOcorrencia) ? boleto.Remessa.CodigoOcorrencia : "01";
                var contaBoleto = boleto.ContaBancaria ?? conta;
                total += boleto.ValorBoleto;

                var p = new Registro(240);
                p.Num(1, 3, codigoBanco).Num(4, 7, "1").Texto(8, 8, "3").Num(9, 13, (++sequencia).ToString()).Texto(14, 14, "P")
                 .Num(16, 17, ocorrencia).Num(18, 22, contaBoleto.Agencia).Texto(23, 23, contaBoleto.DigitoAgencia).Num(24, 35, contaBoleto.Conta)
                 .Texto(36, 36, contaBoleto.DigitoConta).Texto(38, 57, Modulos.Numeros(boleto.NossoNumero) + boleto.DigitoNossoNumero)
                 .Num(58, 58, Modulos.Direita(Modulos.Numeros(boleto.Carteira), 1)).Texto(59, 59, "1").Texto(60, 60, "1").Texto(61, 61, "2").Texto(62, 62, "2")
                 .Texto(63, 77, boleto.NumeroDocumento).Num(78, 85, boleto.DataVencimento.ToString("ddMMyyyy")).Valor(86, 100, boleto.ValorBoleto)
                 .Num(101, 106, "0").Num(107, 108, boleto.EspecieDocumento != null ? Modulos.Numeros(boleto.EspecieDocumento.Codigo) : "2")
                 .Texto(109, 109, boleto.Aceite == "S" || boleto.Aceite == "A" ? "A" : "N").Num(110, 117, boleto.DataDocumento.ToString("ddMMyyyy"))
                 .Num(118, 118, string.IsNullOrEmpty(boleto.CodJurosMora) ? "3" : boleto.CodJurosMora)
                 .Num(119, 126, boleto.JurosMora > 0 || boleto.PercJurosMora > 0 ? boleto.DataVencimento.AddDays(1).ToString("ddMMyyyy") : "0")
                 .Valor(127, 141, boleto.PercJurosMora > 0 ? boleto.PercJurosMora : boleto.JurosMora).Num(142, 142, boleto.ValorDesconto > 0 ? "1" : "0")
                 .Num(143, 150, boleto.ValorDesconto > 0 ? boleto.DataVencimento.ToString("ddMMyyyy") : "0").Valor(151, 165, boleto.ValorDesconto)
                 .Valor(166, 180, 0).Valor(181, 195, 0).Texto(196, 220, boleto.NumeroControle).Num(221, 221, "3").Num(222, 223, "0")
                 .Num(224, 224, "0").Num(225, 227, "0").Num(228, 229, "9").Num(230, 239, "0");
                linhas.Add(p.ToString());

                var sacado = boleto.Sacado;
                var documentoSacado = Modulos.Numeros(sacado.CPFCNPJ);
                var cep = Modulos.Numeros(sacado.Endereco.CEP).PadLeft(8, '0');
                var q = new Registro(240);
                q.Num(1, 3, codigoBanco).Num(4, 7, "1").Texto(8, 8, "3").Num(9, 13, (++sequencia).ToString()).Texto(14, 14, "Q")
                 .Num(16, 17, ocorrencia).Texto(18, 18, documentoSacado.Length > 11 ? "2" : "1").Num(19, 33, documentoSacado).Texto(34, 73, sacado.Nome)
                 .Texto(74, 113, (sacado.Endereco.End + " " + sacado.Endereco.Numero).Trim()).Texto(114, 128, sacado.Endereco.Bairro)
                 .Num(129, 133, cep.Substring(0, 5)).Num(134, 136, cep.Substring(5, 3)).Texto(137, 151, sacado.Endereco.Cidade)
                 .Texto(152, 153, sacado.Endereco.UF).Num(154, 154, "0").Num(155, 169, "0").Num(210, 212, "0");
                linhas.Add(q.ToString());

                var r = new Registro(240);
                var codigoMulta = boleto.ValorMulta > 0 ? "1" : boleto.PercMulta > 0 ? "2" : "0";
                r.Num(1, 3, codigoBanco).Num(4, 7, "1").Texto(8, 8, "3").Num(9, 13, (++sequencia).ToString()).Texto(14, 14, "R")
                 .Num(16, 17, ocorrencia).Num(18, 65, "0").Num(66, 66, codigoMulta)
                 .Num(67, 74, codigoMulta == "0" ? "0" : boleto.DataVencimento.AddDays(1).ToString("ddMMyyyy"))
                 .Valor(75, 89, boleto.ValorMulta > 0 ? boleto.ValorMulta : boleto.PercMulta);
                linhas.Add(r.ToString());
            }

            var trailerLote = new Registro(240);
            trailerLote.Num(1, 3, codigoBanco).Num(4, 7, "1").Texto(8, 8, "5").Num(18, 23, (sequencia + 2).ToString())
                       .Num(24, 29, boletos.Count.ToString()).Valor(30, 46, total).Num(47, 115, "0");
            linhas.Add(trailerLote.ToString());

            var trailer = new Registro(240);
            trailer.Num(1, 3, codigoBanco).Num(4, 7, "9999").Texto(8, 8, "9").Num(18, 23, "1").Num(24, 29, (linhas.Count + 1).ToString()).Num(30, 35, "0");
            linhas.Add(trailer.ToString());

            return linhas.ToArray();
        }

        private static string[] GerarCnab400(string convenio, IBanco banco, Cedente cedente, Boletos boletos, int numeroRemessa)
        {
            var linhas = new System.Collections.Generic.List<string>();
            var conta = cedente.ContaBancaria;
            var inscricao = Modulos.Numeros(cedente.CPFCNPJ);

            var header = new Registro(400);
            header.Texto(1, 1, "0").Texto(2, 2, "1").Texto(3, 9, "REMESSA").Num(10, 11, "1").Texto(12, 26, "COBRANCA")
                  .Num(27, 46, string.IsNullOrEmpty(convenio) || convenio == "0" ? cedente.Codigo : convenio).Texto(47, 76, cedente.Nome)
                  .Num(77, 79, banco.Codigo.ToString()).Texto(80, 94, banco.Nome).Num(95, 100, DateTime.Now.ToString("ddMMyy"))
                  .Num(111, 117, numeroRemessa.ToString()).Num(395, 400, "1");
            linhas.Add(header.ToString());

            foreach (var boleto in boletos)
            {
                var contaBoleto = boleto.ContaBancaria ?? conta;
                var sacado = boleto.Sacado;
                var documentoSacado = Modulos.Numeros(sacado.CPFCNPJ);
                var ocorrencia = boleto.Remessa != null && !string.IsNullOrEmpty(boleto.Remessa.CodigoOcorrencia) ? boleto.Remessa.CodigoOcorrencia : "01";

                var detalhe = new Registro(400);
                detalhe.Texto(1, 1, "1").Num(2, 3, inscricao.Length > 11 ? "2" : "1").Num(4, 17, inscricao).Num(18, 21, "0")
                       .Num(22, 24, Modulos.Numeros(boleto.Carteira)).Num(25, 29, contaBoleto.Agencia).Num(30, 36, contaBoleto.Conta)
                       .Texto(37, 37, contaBoleto.DigitoConta).Texto(38, 62, boleto.NumeroControle).Num(63, 70, "0")
                       .Texto(71, 82, Modulos.Numeros(boleto.NossoNumero) + (banco.Codigo == 41 ? "" : boleto.DigitoNossoNumero)).Num(83, 108, "0")
                       .Num(109, 110, ocorrencia).Texto(111, 120, boleto.NumeroDocumento).Num(121, 126, boleto.DataVencimento.ToString("ddMMyy"))
                       .Valor(127, 139, boleto.ValorBoleto).Num(140, 147, "0")
                       .Num(148, 149, boleto.EspecieDocumento != null ? Modulos.Numeros(boleto.EspecieDocumento.Codigo) : "1")
                       .Texto(150, 150, boleto.Aceite == "S" || boleto.Aceite == "A" ? "A" : "N").Num(151, 156, boleto.DataDocumento.ToString("ddMMyy"))
                       .Num(157, 160, "0").Valor(161, 173, boleto.JurosMora > 0 ? boleto.JurosMora : Math.Round(boleto.ValorBoleto * boleto.PercJurosMora / 3000, 2))
                       .Num(174, 179, "0").Valor(180, 192, boleto.ValorDesconto).Valor(193, 205, 0).Valor(206, 218, 0)
                       .Num(219, 220, documentoSacado.Length > 11 ? "2" : "1").Num(221, 234, documentoSacado).Texto(235, 274, sacado.Nome)
                       .Texto(275, 314, (sacado.Endereco.End + " " + sacado.Endereco.Numero).Trim()).Num(327, 334, sacado.Endereco.CEP)
                       .Texto(335, 394, sacado.Endereco.Bairro + " " + sacado.Endereco.Cidade + " " + sacado.Endereco.UF)
                       .Num(395, 400, (linhas.Count + 1).ToString());
                linhas.Add(detalhe.ToString());
            }

            var trailer = new Registro(400);
            trailer.Texto(1, 1, "9").Num(395, 400, (linhas.Count + 1).ToString());
            linhas.Add(trailer.ToString());

            return linhas.ToArray();
        }
    }

    /// <summary>Uma linha de tamanho fixo: campos numéricos com zeros à esquerda, textos com brancos à direita.</summary>
    internal class Registro
    {
        private readonly char[] _linha;

        public Registro(int tamanho)
        {
            _linha = Enumerable.Repeat(' ', tamanho).ToArray();
        }

        public Registro Num(int inicio, int fim, string valor)
        {
            return Colocar(inicio, Modulos.Direita(Modulos.Numeros(valor), fim - inicio + 1));
        }

        public Registro Valor(int inicio, int fim, decimal valor)
        {
            return Num(inicio, fim, ((long)Math.Round(valor * 100, 0)).ToString(CultureInfo.InvariantCulture));
        }

        public Registro Texto(int inicio, int fim, string valor)
        {
            var tamanho = fim - inicio + 1;
            var texto = SemAcentos(valor ?? "").ToUpperInvariant();
            return Colocar(inicio, texto.Length > tamanho ? texto.Substring(0, tamanho) : texto.PadRight(tamanho));
        }

        private Registro Colocar(int inicio, string valor)
        {
            valor.CopyTo(0, _linha, inicio - 1, valor.Length);
            return this;
        }

        private static string SemAcentos(string texto)
        {
            var sb = new StringBuilder();
            foreach (var c in texto.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c < 128 ? c : ' ');
            return sb.ToString();
        }

        public override string ToString()
        {
            return new string(_linha);
        }
    }
}
