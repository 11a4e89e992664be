// Stand-in for Boleto.Net (BoletoNet.ArquivoRetornoCNAB240/CNAB400, BoletoNet.Arquivo.ArquivoRetornoCrb643): reads the
// bank's return file: CNAB 240 (file header, segments T and U of each title, an optional W), CNAB 400 (detail records
// of type 1) and the Banco do Brasil CBR643 (detail records of type 7), in the positions that the remittance writer uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BoletoNet
{
    internal static class Campo
    {
        /// <summary>Texto das posições inicio a fim (contadas a partir de 1) da linha, sem brancos nas pontas.</summary>
        public static string Texto(string linha, int inicio, int fim)
        {
            if (linha == null || linha.Length < inicio)
                return "";
            var tamanho = Math.Min(fim, linha.Length) - inicio + 1;
            return linha.Substring(inicio - 1, tamanho).Trim();
        }

        public static long Numero(string linha, int inicio, int fim)
        {
            long numero;
            return long.TryParse(Texto(linha, inicio, fim), out numero) ? numero : 0;
        }

        public static decimal Valor(string linha, int inicio, int fim)
        {
            return Numero(linha, inicio, fim) / 100m;
        }

        public static DateTime Data(string linha, int inicio, int fim)
        {
            var texto = Texto(linha, inicio, fim);
            DateTime data;
            var formato = texto.Length == 6 ? "ddMMyy" : "ddMMyyyy";
            return DateTime.TryParseExact(texto, formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out data) ? data : DateTime.MinValue;
        }

        public static IEnumerable<string> Linhas(Stream arquivo)
        {
            using (var leitor = new StreamReader(arquivo))
            {
                string linha;
                while ((linha = leitor.ReadLine()) != null)
                    if (linha.Trim().Length > 0)
                        yield return linha;
            }
        }
    }

    public class HeaderDeArquivoCNAB240
    {
        public int CodigoBanco { get; set; }
        public int NumeroRemessa { get; set; }
        public DateTime DataGeracao { get; set; }
    }

    public class CodigoMovimento
    {
        public CodigoMovimento(int codigo)
        {
            Codigo = codigo;
        }

        public int Codigo { get; private set; }
    }

    public class DetalheSegmentoTRetornoCNAB240
    {
        public string Registro { get; set; }
        public int CodigoBanco { get; set; }
        public CodigoMovimento CodigoMovimento { get; set; }
        public int Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public long Conta { get; set; }
        public string DigitoConta { get; set; }
        public string NossoNumero { get; set; }
        public int CodigoCarteira { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorTitulo { get; set; }
        public string IdentificacaoTituloEmpresa { get; set; }
        public int TipoInscricao { get; set; }
        public string NumeroInscricao { get; set; }
        public string NomeSacado { get; set; }
        public decimal ValorTarifas { get; set; }
        public string CodigoRejeicao { get; set; }
        public string UsoFebraban { get; set; }
    }

    public class DetalheSegmentoURetornoCNAB240
    {
        public string Registro { get; set; }
        public int Servico_Codigo_Movimento_Retorno { get; set; }
        public int CodigoOcorrencia { get; set; }
        public decimal JurosMultaEncargos { get; set; }
        public decimal ValorDescontoConcedido { get; set; }
        public decimal ValorAbatimentoConcedido { get; set; }
        public decimal ValorIOFRecolhido { get; set; }
        public decimal ValorPagoPeloSacado { get; set; }
        public decimal ValorLiquidoASerCreditado { get; set; }
        public decimal ValorOutrasDespesas { get; set; }
        public decimal ValorOutrosCreditos { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataCredito { get; set; }
        public string CodigoOcorrenciaSacado { get; set; }
        public DateTime DataOcorrenciaSacado { get; set; }
        public decimal ValorOcorrenciaSacado { get; set; }
    }

    /// <summary>Segmento W (opcional). Sem ele, o código de erro é o código de movimento do segmento T.</summary>
    public class DetalheSegmentoWRetornoCNAB240
    {
        public string Registro { get; set; }
        public int CodigoErro { get; set; }
    }

    public class DetalheRetornoCNAB240
    {
        public HeaderDeArquivoCNAB240 HeaderArquivo { get; set; }
        public DetalheSegmentoTRetornoCNAB240 SegmentoT { get; set; }
        public DetalheSegmentoURetornoCNAB240 SegmentoU { get; set; }
        public DetalheSegmentoWRetornoCNAB240 SegmentoW { get; set; }
    }

    public class ArquivoRetornoCNAB240
    {
        public ArquivoRetornoCNAB240()
        {
            ListaDetalhes = new List<DetalheRetornoCNAB240>();
        }

        public List<DetalheRetornoCNAB240> ListaDetalhes { get; private set; }

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            var header = new HeaderDeArquivoCNAB240 { CodigoBanco = banco.Codigo };
            DetalheRetornoCNAB240 detalhe = null;

            // Fields are cut from one fixed set of CNAB 240 positions for every bank. Boleto.Net
            // instead has the IBanco implementation read segments T and U in that bank's layout.
            foreach (var linha in Campo.Linhas(arquivo))
            {
                var tipoRegistro = Campo.Texto(linha, 8, 8);

                if (tipoRegistro == "0")
                {
                    header.NumeroRemessa = (int)Campo.Numero(linha, 158, 163);
                    header.DataGeracao = Campo.Data(linha, 144, 151);
                    continue;
                }

                if (tipoRegistro != "3")
                    continue;

                switch (Campo.Texto(linha, 14, 14))
                {
                    case "T":
                        var movimento = (int)Campo.Numero(linha, 16, 17);
                        detalhe = new DetalheRetornoCNAB240
                        {
                            HeaderArquivo = header,
                            SegmentoT = new DetalheSegmentoTRetornoCNAB240
                            {
                                Registro = linha,
                                CodigoBanco = (int)Campo.Numero(linha, 1, 3),
                                CodigoMovimento = new CodigoMovimento(movimento),
                                Agencia = (int)Campo.Numero(linha, 18, 22),
                                DigitoAgencia = Campo.Texto(linha, 23, 23),
                                Conta = Campo.Numero(linha, 24, 35),
                                DigitoConta = Campo.Texto(linha, 36, 36),
                                NossoNumero = Campo.Texto(linha, 38, 57),
                                CodigoCarteira = (int)Campo.Numero(linha, 58, 58),
                                NumeroDocumento = Campo.Texto(linha, 59, 73),
                                DataVencimento = Campo.Data(linha, 74, 81),
                                ValorTitulo = Campo.Valor(linha, 82, 96),
                                IdentificacaoTituloEmpresa = Campo.Texto(linha, 106, 130),
                                TipoInscricao = (int)Campo.Numero(linha, 133, 133),
                                NumeroInscricao = Campo.Texto(linha, 134, 148),
                                NomeSacado = Campo.Texto(linha, 149, 188),
                                ValorTarifas = Campo.Valor(linha, 199, 213),
                                CodigoRejeicao = Campo.Texto(linha, 214, 223),
                                UsoFebraban = Campo.Texto(linha, 224, 240)
                            },
                            SegmentoW = new DetalheSegmentoWRetornoCNAB240 { CodigoErro = movimento }
                        };
                        ListaDetalhes.Add(detalhe);
                        break;
                    case "U":
                        if (detalhe == null)
                            throw new Exception("Segmento U sem o segmento T que o antecede.");
                        detalhe.SegmentoU = new DetalheSegmentoURetornoCNAB240
                        {
                            Registro = linha,
                            Servico_Codigo_Movimento_Retorno = (int)Campo.Numero(linha, 16, 17),
                            CodigoOcorrencia = (int)Campo.Numero(linha, 16, 17),
                            JurosMultaEncargos = Campo.Valor(linha, 18, 32),
                            ValorDescontoConcedido = Campo.Valor(linha, 33, 47),
                            ValorAbatimentoConcedido = Campo.Valor(linha, 48, 62),
                            ValorIOFRecolhido = Campo.Valor(linha, 63, 77),
                            ValorPagoPeloSacado = Campo.Valor(linha, 78, 92),
                            ValorLiquidoASerCreditado = Campo.Valor(linha, 93, 107),
                            ValorOutrasDespesas = Campo.Valor(linha, 108, 122),
                            ValorOutrosCreditos = Campo.Valor(linha, 123, 137),
                            DataOcorrencia = Campo.Data(linha, 138, 145),
                            DataCredito = Campo.Data(linha, 146, 153),
                            CodigoOcorrenciaSacado = Campo.Texto(linha, 154, 157),
                            DataOcorrenciaSacado = Campo.Data(linha, 158, 165),
                            ValorOcorrenciaSacado = Campo.Valor(linha, 166, 180)
                        };
                        break;
                    case "W":
                        if (detalhe != null)
                            detalhe.SegmentoW = new DetalheSegmentoWRetornoCNAB240 { Registro = linha, CodigoErro = (int)Campo.Numero(linha, 16, 17) };
                        break;
                }
            }
        }
    }

    public class DetalheRetorno
    {
        public string Registro { get; set; }
        public int TipoInscricao { get; set; }
        public string NumeroInscricao { get; set; }
        public int CodigoInscricao { get; set; }
        public string Carteira { get; set; }
        public int Agencia { get; set; }
        public int Conta { get; set; }
        public int ContaCorrente { get; set; }
        public int DACConta { get; set; }
        public string NossoNumero { get; set; }
        public int CodigoOcorrencia { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorTitulo { get; set; }
        public int CodigoBanco { get; set; }
        public int AgenciaCobradora { get; set; }
        public int DACAgenciaCobradora { get; set; }
        public decimal ValorOutrasDespesas { get; set; }
        public decimal IOF { get; set; }
        public decimal Abatimentos { get; set; }
        public decimal Descontos { get; set; }
        public decimal ValorPago { get; set; }
        public decimal Juros { get; set; }
        public decimal OutrosCreditos { get; set; }
        public DateTime DataCredito { get; set; }
        public string MotivoCodigoOcorrencia { get; set; }
        public string NomeSacado { get; set; }
        public string Erros { get; set; }

        /// <summary>O primeiro caractere da linha (o tipo de registro), ou vazio ao fim do arquivo.</summary>
        public static string PrimeiroCaracter(string linha)
        {
            return string.IsNullOrEmpty(linha) ? "" : linha.Substring(0, 1);
        }
    }

    public class ArquivoRetornoCNAB400
    {
        public ArquivoRetornoCNAB400()
        {
            ListaDetalhe = new List<DetalheRetorno>();
        }

        public List<DetalheRetorno> ListaDetalhe { get; private set; }

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            // Type-1 details are read from one fixed set of positions whatever the bank.
            // Boleto.Net instead lets the IBanco implementation read each detail.
            foreach (var linha in Campo.Linhas(arquivo))
            {
                if (DetalheRetorno.PrimeiroCaracter(linha) != "1")
                    continue;

                var ocorrencia = (int)Campo.Numero(linha, 109, 110);
                var motivos = Campo.Texto(linha, 319, 328);
                ListaDetalhe.Add(new DetalheRetorno
                {
                    Registro = linha,
                    TipoInscricao = (int)Campo.Numero(linha, 2, 3),
                    CodigoInscricao = (int)Campo.Numero(linha, 2, 3),
                    NumeroInscricao = Campo.Texto(linha, 4, 17),
                    Carteira = Campo.Texto(linha, 22, 24),
                    Agencia = (int)Campo.Numero(linha, 25, 29),
                    Conta = (int)Campo.Numero(linha, 30, 36),
                    ContaCorrente = (int)Campo.Numero(linha, 30, 36),
                    DACConta = (int)Campo.Numero(linha, 37, 37),
                    NossoNumero = Campo.Texto(linha, 71, 82),
                    CodigoOcorrencia = ocorrencia,
                    DataOcorrencia = Campo.Data(linha, 111, 116),
                    NumeroDocumento = Campo.Texto(linha, 117, 126),
                    DataVencimento = Campo.Data(linha, 147, 152),
                    ValorTitulo = Campo.Valor(linha, 153, 165),
                    CodigoBanco = banco.Codigo,
                    AgenciaCobradora = (int)Campo.Numero(linha, 169, 172),
                    DACAgenciaCobradora = (int)Campo.Numero(linha, 173, 173),
                    ValorOutrasDespesas = Campo.Valor(linha, 189, 201),
                    IOF = Campo.Valor(linha, 215, 227),
                    Abatimentos = Campo.Valor(linha, 228, 240),
                    Descontos = Campo.Valor(linha, 241, 253),
                    ValorPago = Campo.Valor(linha, 254, 266),
                    Juros = Campo.Valor(linha, 267, 279),
                    OutrosCreditos = Campo.Valor(linha, 280, 292),
                    DataCredito = Campo.Data(linha, 296, 301),
                    MotivoCodigoOcorrencia = motivos.Length >= 2 ? motivos.Substring(0, 2) : "0",
                    NomeSacado = Campo.Texto(linha, 329, 368),
                    // Ocorrência 03 é a entrada rejeitada: os motivos dizem por quê.
                    Erros = ocorrencia == 3 ? motivos : ""
                });
            }
        }
    }
}

namespace BoletoNet.Arquivo
{
    public class DetalheCbr643
    {
        public string Registro { get; set; }
        public int Agencia { get; set; }
        public long ContaCorrenteCedente { get; set; }
        public string Convenio { get; set; }
        public string NossoNumero { get; set; }
        public int Comando { get; set; }
        public DateTime DataLiquidacao { get; set; }
        public string NumeroTitulo { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorTitulo { get; set; }
        public decimal ValorLancamento { get; set; }
    }

    /// <summary>Retorno CBR643 do Banco do Brasil: cabeçalho (tipo 0), detalhes (tipo 7) e trailer (tipo 9), 400 posições.</summary>
    public class ArquivoRetornoCrb643
    {
        public ArquivoRetornoCrb643()
        {
            Linhas = new List<object>();
        }

        /// <summary>Os detalhes como DetalheCbr643; cabeçalho e trailer como o texto da linha.</summary>
        public List<object> Linhas { get; private set; }

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            foreach (var linha in Campo.Linhas(arquivo))
            {
                if (DetalheRetorno.PrimeiroCaracter(linha) != "7")
                {
                    Linhas.Add(linha);
                    continue;
                }

                Linhas.Add(new DetalheCbr643
                {
                    Registro = linha,
                    Agencia = (int)Campo.Numero(linha, 18, 21),
                    ContaCorrenteCedente = Campo.Numero(linha, 23, 30),
                    Convenio = Campo.Texto(linha, 32, 38),
                    NossoNumero = Campo.Texto(linha, 64, 80),
                    Comando = (int)Campo.Numero(linha, 109, 110),
                    DataLiquidacao = Campo.Data(linha, 111, 116),
                    NumeroTitulo = Campo.Texto(linha, 117, 126),
                    DataVencimento = Campo.Data(linha, 147, 152),
                    ValorTitulo = Campo.Valor(linha, 153, 165),
                    ValorLancamento = Campo.Valor(linha, 254, 266)
                });
            }
        }
    }
}
