// Stand-in for Boleto.Net (BoletoNet): the beneficiary (Cedente), payer (Sacado), bank account, address, bank,
// instruction, document species and remittance records that the Application fills in.
using System;
using System.Collections.Generic;

namespace BoletoNet
{
    public class Endereco
    {
        public string End { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string Email { get; set; }
    }

    public class ContaBancaria
    {
        public ContaBancaria() { }

        public ContaBancaria(string agencia, string digitoAgencia, string conta, string digitoConta, string operacaoConta)
        {
            Agencia = agencia;
            DigitoAgencia = digitoAgencia;
            Conta = conta;
            DigitoConta = digitoConta;
            OperacaConta = operacaoConta;
        }

        public string Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public string Conta { get; set; }
        public string DigitoConta { get; set; }
        public string OperacaConta { get; set; }
    }

    public class Cedente
    {
        public Cedente()
        {
            ContaBancaria = new ContaBancaria();
            Endereco = new Endereco();
        }

        public Cedente(string cpfcnpj, string nome, string agencia, string conta, string digitoConta)
            : this(cpfcnpj, nome, agencia, "", conta, digitoConta) { }

        public Cedente(string cpfcnpj, string nome, string agencia, string digitoAgencia, string conta, string digitoConta)
        {
            CPFCNPJ = cpfcnpj;
            Nome = nome;
            ContaBancaria = new ContaBancaria(agencia, digitoAgencia, conta, digitoConta, null);
            Endereco = new Endereco();
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public string Codigo { get; set; }
        public long Convenio { get; set; }
        public string CodigoTransmissao { get; set; }
        public ContaBancaria ContaBancaria { get; set; }
        public Endereco Endereco { get; set; }
    }

    public class Sacado
    {
        public Sacado(string cpfcnpj, string nome)
        {
            CPFCNPJ = cpfcnpj;
            Nome = nome;
            Endereco = new Endereco();
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public Endereco Endereco { get; set; }
    }

    public interface IBanco
    {
        int Codigo { get; }
        string Nome { get; }
    }

    public class Banco : IBanco
    {
        private static readonly Dictionary<int, string> Nomes = new Dictionary<int, string>
        {
            { 1, "BANCO DO BRASIL S.A." }, { 33, "BANCO SANTANDER" }, { 41, "BANRISUL" }, { 104, "CAIXA ECONOMICA FEDERAL" },
            { 237, "BRADESCO" }, { 341, "BANCO ITAU SA" }, { 748, "SICREDI" }
        };

        public Banco(int codigo)
        {
            // Bancos que compartilham o leiaute de outro: 204/394/036 (Bradesco), 031 (Itaú), 351/353 (Santander).
            switch (codigo)
            {
                case 204: case 394: case 36: codigo = 237; break;
                case 31: codigo = 341; break;
                case 351: case 353: codigo = 33; break;
            }

            if (!Nomes.ContainsKey(codigo))
                throw new NotImplementedException("Banco " + codigo.ToString("000") + " não implementado.");

            Codigo = codigo;
        }

        public int Codigo { get; private set; }
        public string Nome { get { return Nomes[Codigo]; } }
    }

    public interface IInstrucao
    {
        int Codigo { get; set; }
        string Descricao { get; set; }
    }

    public abstract class InstrucaoBase : IInstrucao
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }

    public class Instrucao_BancoBrasil : InstrucaoBase { }
    public class Instrucao_Caixa : InstrucaoBase { }
    public class Instrucao_Bradesco : InstrucaoBase { }
    public class Instrucao_Sicredi : InstrucaoBase { }
    public class Instrucao_Banrisul : InstrucaoBase { }
    public class Instrucao_Itau : InstrucaoBase { }
    public class Instrucao_Santander : InstrucaoBase { }

    public interface IEspecieDocumento
    {
        string Codigo { get; }
        string Sigla { get; }
    }

    public abstract class EspecieDocumentoBase : IEspecieDocumento
    {
        /// <summary>
        /// The code is only stored. In this stub Sigla is DM for every code, while Boleto.Net sets
        /// the sigla from the species code it is given.
        /// </summary>
        protected EspecieDocumentoBase(string codigo)
        {
            Codigo = codigo;
        }

        public string Codigo { get; private set; }

        // Duplicata mercantil (DM) é a espécie 2 na maioria dos bancos; o Sicredi usa a letra A, a Caixa e o Itaú o código 1.
        public string Sigla { get { return "DM"; } }
    }

    public class EspecieDocumento_BancoBrasil : EspecieDocumentoBase { public EspecieDocumento_BancoBrasil(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Caixa : EspecieDocumentoBase { public EspecieDocumento_Caixa(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Bradesco : EspecieDocumentoBase { public EspecieDocumento_Bradesco(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Sicredi : EspecieDocumentoBase { public EspecieDocumento_Sicredi(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Banrisul : EspecieDocumentoBase { public EspecieDocumento_Banrisul(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Itau : EspecieDocumentoBase { public EspecieDocumento_Itau(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Santander : EspecieDocumentoBase { public EspecieDocumento_Santander(string codigo) : base(codigo) { } }

    /// <summary>Dados de remessa de um boleto: código de ocorrência (01 = entrada de título) e tipo de documento.</summary>
    public class Remessa
    {
        public string TipoDocumento { get; set; }
        public string CodigoOcorrencia { get; set; }
    }

    public class Boletos : List<Boleto> { }

    /// <summary>Auxiliar criado pelo serviço de boletos; não guarda estado.</summary>
    public class BoletoHelper { }
}
