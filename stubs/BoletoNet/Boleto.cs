// Stand-in for Boleto.Net (BoletoNet.Boleto and BoletoNet.CodigoBarra): the boleto of one instalment. Valida() computes,
// for the bank of the boleto, the nosso número with its check digit, the free field (campo livre), the 44-digit barcode
// with its check digit and due-date factor, and the 47-digit digitable line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BoletoNet
{
    public class CodigoBarra
    {
        public string CodigoBanco { get; set; }
        public int Moeda { get; set; }
        public long FatorVencimento { get; set; }
        public string CampoLivre { get; set; }
        public string DigitoVerificador { get; set; }
        public string Codigo { get; set; }
        public string LinhaDigitavel { get; set; }
    }

    public class Boleto
    {
        private static readonly DateTime DataBaseFator = new DateTime(1997, 10, 7);

        public Boleto()
        {
            Instrucoes = new List<IInstrucao>();
            CodigoBarra = new CodigoBarra();
            Moeda = 9;
            Especie = "R$";
            DataProcessamento = DateTime.Today;
            DataDocumento = DateTime.Today;
        }

        public Boleto(DateTime dataVencimento, decimal valorBoleto, string carteira, string nossoNumero, Cedente cedente)
            : this()
        {
            DataVencimento = dataVencimento;
            ValorBoleto = valorBoleto;
            Carteira = carteira;
            NossoNumero = nossoNumero;
            Cedente = cedente;
        }

        public DateTime DataVencimento { get; set; }
        public DateTime DataDocumento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public decimal ValorBoleto { get; set; }
        public decimal ValorDesconto { get; set; }
        public string Carteira { get; set; }
        public string VariacaoCarteira { get; set; }
        public string NossoNumero { get; set; }
        public string DigitoNossoNumero { get; set; }
        public string NumeroDocumento { get; set; }
        public string NumeroControle { get; set; }
        public string LocalPagamento { get; set; }
        public string Aceite { get; set; }
        public string Especie { get; set; }
        public int Moeda { get; set; }
        public string TipoImpressao { get; set; }
        public int NumeroParcela { get; set; }
        public int TotalParcela { get; set; }
        public string CodJurosMora { get; set; }
        public decimal JurosMora { get; set; }
        public decimal PercJurosMora { get; set; }
        public decimal ValorMulta { get; set; }
        public decimal PercMulta { get; set; }
        public bool ApenasRegistrar { get; set; }
        public Cedente Cedente { get; set; }
        public Sacado Sacado { get; set; }
        public ContaBancaria ContaBancaria { get; set; }
        public IBanco Banco { get; set; }
        public IEspecieDocumento EspecieDocumento { get; set; }
        public IList<IInstrucao> Instrucoes { get; set; }
        public Remessa Remessa { get; set; }
        public CodigoBarra CodigoBarra { get; set; }

        /// <summary>Fator de vencimento: dias desde 07/10/1997; passado 9999 (21/02/2025) recomeça em 1000.</summary>
        public static long CalcularFatorVencimento(DateTime dataVencimento)
        {
            long fator = (long)(dataVencimento.Date - DataBaseFator).TotalDays;

            while (fator > 9999)
                fator -= 9000;

            return fator;
        }

        /// <summary>Confere os dados e monta nosso número, código de barras e linha digitável.</summary>
        public void Valida()
        {
            if (Cedente == null)
                throw new Exception("Cedente não informado.");

            if (Banco == null)
                Banco = new Banco(Convert.ToInt32(CodigoBarra.CodigoBanco));

            if (ContaBancaria == null)
                ContaBancaria = Cedente.ContaBancaria;

            if (ValorBoleto <= 0)
                throw new Exception("Valor do boleto deve ser maior que zero.");

            CodigoBarra.CodigoBanco = Banco.Codigo.ToString("000");
            CodigoBarra.Moeda = Moeda;
            CodigoBarra.FatorVencimento = CalcularFatorVencimento(DataVencimento);
            CodigoBarra.CampoLivre = MontarCampoLivre();

            if (CodigoBarra.CampoLivre.Length != 25)
                throw new Exception("Campo livre do código de barras inválido para o banco " + CodigoBarra.CodigoBanco + ".");

            var valor = ((long)Math.Round(ValorBoleto * 100, 0)).ToString("0000000000");
            var semDigito = CodigoBarra.CodigoBanco + Moeda.ToString() + CodigoBarra.FatorVencimento.ToString("0000") + valor + CodigoBarra.CampoLivre;
            CodigoBarra.DigitoVerificador = Modulos.DigitoCodigoBarras(semDigito).ToString();
            CodigoBarra.Codigo = semDigito.Substring(0, 4) + CodigoBarra.DigitoVerificador + semDigito.Substring(4);
            CodigoBarra.LinhaDigitavel = Modulos.LinhaDigitavel(CodigoBarra.Codigo);
        }

        private string MontarCampoLivre()
        {
            var conta = ContaBancaria ?? Cedente.ContaBancaria;
            var agencia = Modulos.Numeros(conta.Agencia);
            var numeroConta = Modulos.Numeros(conta.Conta);
            var carteira = Modulos.Numeros(Carteira);
            var nosso = Modulos.Numeros(NossoNumero);

            switch (Banco.Codigo)
            {
                case 1:
                    {
                        var convenio = Cedente.Convenio.ToString();

                        if (convenio.Length == 7)
                        {
                            nosso = nosso.Length > 10 ? Modulos.Direita(nosso, 17) : convenio + nosso.PadLeft(10, '0');
                            NossoNumero = nosso;
                            DigitoNossoNumero = "";
                            return "000000" + nosso + Modulos.Direita(carteira, 2);
                        }

                        if (convenio.Length == 6)
                            nosso = nosso.Length > 5 ? Modulos.Direita(nosso, 11) : convenio + nosso.PadLeft(5, '0');
                        else
                            nosso = nosso.Length > 7 ? Modulos.Direita(nosso, 11) : Modulos.Direita(convenio, 4) + nosso.PadLeft(7, '0');

                        var dv = Modulos.Modulo11(nosso, 9);
                        DigitoNossoNumero = dv == 10 ? "X" : dv.ToString();
                        NossoNumero = nosso;
                        return nosso + Modulos.Direita(agencia, 4) + Modulos.Direita(numeroConta, 8) + Modulos.Direita(carteira, 2);
                    }
                case 104:
                    {
                        nosso = nosso.Length > 17 ? nosso.Substring(0, 17) : nosso.PadLeft(17, '0');
                        var codigoCedente = Modulos.Direita(Modulos.Numeros(Cedente.Codigo), 6);
                        var dvNosso = Modulos.Resto11Zero(nosso);
                        DigitoNossoNumero = dvNosso.ToString();
                        NossoNumero = nosso + "-" + DigitoNossoNumero;

                        var campo = codigoCedente + Modulos.Resto11Zero(codigoCedente) + nosso.Substring(2, 3) + nosso.Substring(0, 1)
                                    + nosso.Substring(5, 3) + nosso.Substring(1, 1) + nosso.Substring(8, 9);
                        return campo + Modulos.Resto11Zero(campo);
                    }
                case 237:
                    {
                        nosso = Modulos.Direita(nosso, 11);
                        carteira = Modulos.Direita(carteira, 2);
                        var resto = Modulos.Soma(carteira + nosso, 7) % 11;
                        DigitoNossoNumero = resto == 0 ? "0" : resto == 1 ? "P" : (11 - resto).ToString();
                        NossoNumero = carteira.PadLeft(3, '0') + "/" + nosso + "-" + DigitoNossoNumero;
                        return Modulos.Direita(agencia, 4) + carteira + nosso + Modulos.Direita(numeroConta, 7) + "0";
                    }
                case 341:
                    {
                        nosso = nosso.Length > 8 && NossoNumero.Contains("/") ? nosso.Substring(3, 8) : Modulos.Direita(nosso, 8);
                        carteira = Modulos.Direita(carteira, 3);
                        agencia = Modulos.Direita(agencia, 4);
                        numeroConta = Modulos.Direita(numeroConta, 5);
                        DigitoNossoNumero = Modulos.Modulo10(agencia + numeroConta + carteira + nosso).ToString();
                        NossoNumero = carteira + "/" + nosso + "-" + DigitoNossoNumero;
                        return carteira + nosso + DigitoNossoNumero + agencia + numeroConta + Modulos.Modulo10(agencia + numeroConta) + "000";
                    }
                case 33:
                    {
                        nosso = nosso.Length > 12 ? nosso.Substring(0, 12) : nosso.PadLeft(12, '0');
                        var resto = Modulos.Soma(nosso, 9) % 11;
                        DigitoNossoNumero = (resto == 10 ? 1 : resto <= 1 ? 0 : 11 - resto).ToString();
                        NossoNumero = nosso + "-" + DigitoNossoNumero;
                        return "9" + Modulos.Direita(Modulos.Numeros(Cedente.Codigo), 7) + nosso + DigitoNossoNumero + "0" + Modulos.Direita(carteira, 3);
                    }
                case 41:
                    {
                        nosso = nosso.Length > 8 ? nosso.Substring(0, 8) : nosso.PadLeft(8, '0');
                        DigitoNossoNumero = Modulos.DuploDigitoBanrisul(nosso);
                        NossoNumero = nosso + "-" + DigitoNossoNumero;
                        var codigoCedente = Modulos.Numeros(Cedente.Codigo);
                        codigoCedente = Modulos.Direita(codigoCedente.Length > 4 ? codigoCedente.Substring(4) : codigoCedente, 7);
                        var campo = "21" + Modulos.Direita(agencia, 4) + codigoCedente + nosso + "40";
                        return campo + Modulos.DuploDigitoBanrisul(campo);
                    }
                case 748:
                    {
                        nosso = nosso.Length > 8 ? nosso.Substring(0, 8) : nosso.PadLeft(8, '0');
                        agencia = Modulos.Direita(agencia, 4);
                        var posto = Modulos.Direita(Modulos.Numeros(conta.OperacaConta), 2);
                        var codigoCedente = Modulos.Direita(numeroConta, 5);
                        DigitoNossoNumero = Modulos.Resto11Zero(agencia + posto + codigoCedente + nosso).ToString();
                        NossoNumero = nosso.Substring(0, 2) + "/" + nosso.Substring(2) + "-" + DigitoNossoNumero;
                        var campo = Modulos.Direita(carteira, 1) + "1" + nosso + DigitoNossoNumero + agencia + posto + codigoCedente
                                    + (ValorBoleto > 0 ? "1" : "0") + "0";
                        var resto = Modulos.Soma(campo, 9) % 11;
                        return campo + (resto <= 1 ? 0 : 11 - resto);
                    }
                default:
                    // Only bank codes 1, 104, 237, 341, 33, 41 and 748 get a free-field layout in
                    // this stub, so any other code, such as 756 or 399, throws
                    // NotImplementedException here, unlike Boleto.Net, which has its own layouts
                    // for those banks.
                    throw new NotImplementedException("Banco " + Banco.Codigo.ToString("000") + " não implementado.");
            }
        }
    }

    /// <summary>Dígitos verificadores (módulos 10 e 11) e a linha digitável.</summary>
    internal static class Modulos
    {
        public static string Numeros(string texto)
        {
            return new string((texto ?? "").Where(char.IsDigit).ToArray());
        }

        /// <summary>Os últimos <paramref name="tamanho"/> dígitos, completando com zeros à esquerda.</summary>
        public static string Direita(string texto, int tamanho)
        {
            texto = (texto ?? "").PadLeft(tamanho, '0');
            return texto.Substring(texto.Length - tamanho);
        }

        /// <summary>Soma ponderada da direita para a esquerda, pesos 2 até <paramref name="pesoMaximo"/>.</summary>
        public static int Soma(string numero, int pesoMaximo)
        {
            int soma = 0, peso = 2;
            for (int i = numero.Length - 1; i >= 0; i--)
            {
                soma += (numero[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }
            return soma;
        }

        public static int Modulo11(string numero, int pesoMaximo)
        {
            var resto = Soma(numero, pesoMaximo) % 11;
            return resto == 0 ? 0 : 11 - resto;
        }

        /// <summary>Módulo 11 (pesos 2 a 9) em que os resultados 10 e 11 dão zero.</summary>
        public static int Resto11Zero(string numero)
        {
            var dv = 11 - Soma(numero, 9) % 11;
            return dv > 9 ? 0 : dv;
        }

        public static int Modulo10(string numero)
        {
            int soma = 0, peso = 2;
            for (int i = numero.Length - 1; i >= 0; i--)
            {
                var produto = (numero[i] - '0') * peso;
                soma += produto / 10 + produto % 10;
                peso = peso == 2 ? 1 : 2;
            }
            var resto = soma % 10;
            return resto == 0 ? 0 : 10 - resto;
        }

        /// <summary>Dígito geral do código de barras: módulo 11, pesos 2 a 9, e 0, 10 ou 11 dão 1.</summary>
        public static int DigitoCodigoBarras(string codigoSemDigito)
        {
            var dv = 11 - Soma(codigoSemDigito, 9) % 11;
            return dv == 0 || dv > 9 ? 1 : dv;
        }

        /// <summary>Dígito duplo do Banrisul: módulo 10, depois módulo 11 (pesos 2 a 7); resto 1 soma um ao primeiro dígito.</summary>
        public static string DuploDigitoBanrisul(string numero)
        {
            var d1 = Modulo10(numero);
            while (true)
            {
                var resto = Soma(numero + d1, 7) % 11;
                if (resto == 1)
                {
                    d1 = (d1 + 1) % 10;
                    continue;
                }
                return d1.ToString() + (resto == 0 ? 0 : 11 - resto);
            }
        }

        /// <summary>Linha digitável (47 dígitos) de um código de barras de 44 posições.</summary>
        public static string LinhaDigitavel(string codigo)
        {
            var campo1 = codigo.Substring(0, 4) + codigo.Substring(19, 5);
            var campo2 = codigo.Substring(24, 10);
            var campo3 = codigo.Substring(34, 10);
            campo1 += Modulo10(campo1);
            campo2 += Modulo10(campo2);
            campo3 += Modulo10(campo3);

            return campo1.Substring(0, 5) + "." + campo1.Substring(5) + " "
                 + campo2.Substring(0, 5) + "." + campo2.Substring(5) + " "
                 + campo3.Substring(0, 5) + "." + campo3.Substring(5) + " "
                 + codigo.Substring(4, 1) + " " + codigo.Substring(5, 14);
        }
    }
}
