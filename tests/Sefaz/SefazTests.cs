/*
 * Shared setup for tests that talk to the local SEFAZ server. The constructor starts the server at
 * the NFe.UrlBase address from the configuration and creates one self-signed A1 certificate as PFX
 * bytes. Configuracao wraps those bytes and their password 1234 in a service configuration for São
 * Paulo, using version 4.00 for every service. NotaAssinada builds a model 55 invoice from the
 * test issuer, with a 44-digit access key, and signs it with that configuration. Dispose stops the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using MelbeTro.Agents.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Emitente;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services.CertificadoDigital;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SefazServer;
using Xunit;

namespace MelbeTro.Tests.Sefaz
{
    /// <summary>
    /// O stand-in da SEFAZ no endereço da configuração NFe.UrlBase e um certificado A1 de teste
    /// (PFX) feito agora, com chave RSA e autoassinado.
    /// </summary>
    public class SefazFixture : IDisposable
    {
        public const string Cnpj = "11222333000181";
        public readonly byte[] Pfx;
        private readonly ServidorSefaz _servidor;

        public SefazFixture()
        {
            // TrimEnd followed by "/" leaves exactly one trailing slash, whether or not the
            // setting ends with one.
            _servidor = new ServidorSefaz(ConfigurationManager.AppSettings["NFe.UrlBase"].TrimEnd('/') + "/");
            _servidor.Iniciar();

            // The subject name carries the company name and the test CNPJ after a colon.
            Pfx = CriarPfx("CN=EMPRESA TESTE LTDA:" + Cnpj);
        }

        public void Dispose()
        {
            _servidor.Dispose();
        }

        /// <summary>Um A1 (PFX, senha 1234) autoassinado, com chave RSA, feito agora.</summary>
        public static byte[] CriarPfx(string nome)
        {
            var geradorChaves = new RsaKeyPairGenerator();
            // A new 2048-bit RSA key pair is generated on every call, so each PFX holds a
            // different key.
            geradorChaves.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var chaves = geradorChaves.GenerateKeyPair();
            var titular = new X509Name(nome);
            var gerador = new X509V3CertificateGenerator();
            // Using the current tick count as the serial gives each certificate made at a
            // different moment its own serial.
            gerador.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            // Issuer and subject are the same name, and the next steps sign the certificate with
            // its own private key, which makes it self-signed.
            gerador.SetIssuerDN(titular);
            gerador.SetSubjectDN(titular);
            // Validity starts one day before now (UTC), so the certificate is already valid when
            // used, and it runs for one year.
            gerador.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gerador.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gerador.SetPublicKey(chaves.Public);
            var certificado = gerador.Generate(new Asn1SignatureFactory("SHA256WITHRSA", chaves.Private));

            var pkcs12 = new Pkcs12StoreBuilder().Build();
            // The private key is stored under the alias "teste", with a chain of just this
            // certificate.
            pkcs12.SetKeyEntry("teste", new AsymmetricKeyEntry(chaves.Private), new[] { new X509CertificateEntry(certificado) });
            using (var memoria = new MemoryStream())
            {
                // The store is written with password 1234, the same password that Configuracao
                // passes along with the bytes.
                pkcs12.Save(memoria, "1234".ToCharArray(), new SecureRandom());
                return memoria.ToArray();
            }
        }

        public ConfiguracaoServico Configuracao()
        {
            // The certificate is taken from the fixture's Pfx bytes, with their password.
            return new ConfiguracaoServico(new ConfiguracaoCertificado { arquivo = Pfx, senha = "1234" })
            {
                cUF = EstadoIBGE.SP,
                VersaoNfeStatusServico = VersaoServico.ve400,
                VersaoNFeAutorizacao = VersaoServico.ve400,
                VersaoNfeConsultaProtocolo = VersaoServico.ve400,
                VersaoRecepcaoEvento = VersaoServico.ve400,
                VersaoNfeInutilizacao = VersaoServico.ve400
            };
        }

        /// <summary>Uma NF-e modelo 55 do emitente de teste com o número dado, assinada.</summary>
        public MelbeTro.Domain.Entities.NFe.NFe NotaAssinada(ConfiguracaoServico configuracao, long numero, bool errarDigito = false, string cnpjDestinatario = null)
        {
            var emissao = DateTime.Now;
            // The 43 digits follow the access-key layout: state 35, year and month of issue, CNPJ,
            // model 55, series 001, the number padded to nine digits, emission type 1, and cNF
            // 12345678. They match the ide fields below. A number longer than nine digits would
            // make the key longer than 43.
            string chave43 = "35" + emissao.ToString("yyMM") + Cnpj + "55" + "001" + numero.ToString("000000000") + "1" + "12345678";
            int digito = NFeHelper.CalcularDvChaveAcesso(chave43);
            if (errarDigito)
                digito = (digito + 1) % 10;

            // The Id is "NFe" followed by the 44-digit key, and cDV repeats the same check digit.
            // The recipient is left null unless a CNPJ is given, and the totals are fixed at 10.
            var nfe = new MelbeTro.Domain.Entities.NFe.NFe
            {
                infNFe = new infNFe
                {
                    versao = "4.00",
                    Id = "NFe" + chave43 + digito,
                    ide = new ide
                    {
                        cUF = EstadoIBGE.SP, cNF = "12345678", natOp = "VENDA", mod = ModeloDocumentoNFe.NFe, serie = 1, nNF = numero,
                        dhEmi = emissao.ToString("yyyy-MM-ddTHH:mm:sszzz"), tpNF = TipoNFe.tnSaida, idDest = DestinoOperacao.doInterna, cMunFG = 3550308,
                        tpImp = TipoImpressao.tiRetrato, tpEmis = TipoEmissao.Normal, cDV = digito, tpAmb = TipoAmbiente.taHomologacao,
                        finNFe = FinalidadeNfe.NFeNormal, indFinal = ConsumidorFinal.cfConsumidorFinal, indPres = PresencaComprador.Presencial,
                        procEmi = ProcessoEmissao.AplicativoContribuinte, verProc = "teste"
                    },
                    emit = new emit { CNPJ = Cnpj, xNome = "EMPRESA TESTE LTDA", IE = "111111111111", CRT = CRT.SimplesNacional },
                    dest = cnpjDestinatario == null ? null : new dest { CNPJ = cnpjDestinatario, xNome = "CLIENTE TESTE LTDA", indIEDest = indIEDest.NaoContribuinte },
                    total = new total { ICMSTot = new ICMSTot { vProd = 10m, vNF = 10m } }
                }
            };
            // The note is returned already signed with the certificate and settings in
            // configuracao.
            return nfe.Assina(configuracao);
        }
    }
}
