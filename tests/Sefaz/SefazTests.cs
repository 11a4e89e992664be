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
            _servidor = new ServidorSefaz(ConfigurationManager.AppSettings["NFe.UrlBase"].TrimEnd('/') + "/");
            _servidor.Iniciar();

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
            geradorChaves.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var chaves = geradorChaves.GenerateKeyPair();
            var titular = new X509Name(nome);
            var gerador = new X509V3CertificateGenerator();
            gerador.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            gerador.SetIssuerDN(titular);
            gerador.SetSubjectDN(titular);
            gerador.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gerador.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gerador.SetPublicKey(chaves.Public);
            var certificado = gerador.Generate(new Asn1SignatureFactory("SHA256WITHRSA", chaves.Private));

            var pkcs12 = new Pkcs12StoreBuilder().Build();
            pkcs12.SetKeyEntry("teste", new AsymmetricKeyEntry(chaves.Private), new[] { new X509CertificateEntry(certificado) });
            using (var memoria = new MemoryStream())
            {
                pkcs12.Save(memoria, "1234".ToCharArray(), new SecureRandom());
                return memoria.ToArray();
            }
        }

        public ConfiguracaoServico Configuracao()
        {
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
            string chave43 = "35" + emissao.ToString("yyMM") + Cnpj + "55" + "001" + numero.ToString("000000000") + "1" + "12345678";
            int digito = NFeHelper.CalcularDvChaveAcesso(chave43);
            if (errarDigito)
                digito = (digito + 1) % 10;

            var nfe = new MelbeTro.Domain.Entities.NFe.NFe
            {
                infNFe = new infNFe
                {
                    versao = "4.00",
                    Id = "NFe" + chave43 + digito,
                    ide = new ide
                    {
                        cUF = EstadoIBGE.SP, cNF = "12345678", natOp = "VENDA", mod = ModeloDocumentoNFe.NFe, serie = 1, nNF = numero,
                        dhEmi = emissao.ToString("yyyy-MM-ddTHH:mm:sszzz"), tpNF = (TipoNFe)1, idDest = (DestinoOperacao)1, cMunFG = 3550308,
                        tpImp = (TipoImpressao)1, tpEmis = TipoEmissao.Normal, cDV = digito, tpAmb = TipoAmbiente.taHomologacao,
                        finNFe = (FinalidadeNfe)1, indFinal = (ConsumidorFinal)1, indPres = PresencaComprador.Presencial,
                        procEmi = ProcessoEmissao.AplicativoContribuinte, verProc = "teste"
                    },
                    emit = new emit { CNPJ = Cnpj, xNome = "EMPRESA TESTE LTDA", IE = "111111111111", CRT = CRT.SimplesNacional },
                    dest = cnpjDestinatario == null ? null : new dest { CNPJ = cnpjDestinatario, xNome = "CLIENTE TESTE LTDA", indIEDest = (indIEDest)9 },
                    total = new total { ICMSTot = new ICMSTot { vProd = 10m, vNF = 10m } }
                }
            };
            return nfe.Assina(configuracao);
        }
    }

    public class SefazTests : IClassFixture<SefazFixture>
    {
        private readonly SefazFixture _sefaz;

        public SefazTests(SefazFixture sefaz)
        {
            _sefaz = sefaz;
        }

        [Fact]
        public void StatusDoServico()
        {
            var retorno = new ServicosNFe(_sefaz.Configuracao()).NfeStatusServico().Retorno;

            Assert.Equal(107, retorno.cStat);
        }

        [Fact]
        public void NFeAssinadaEAutorizadaEOProtocoloLidoDeVolta()
        {
            var configuracao = _sefaz.Configuracao();
            var servicos = new ServicosNFe(configuracao);
            var nfe = _sefaz.NotaAssinada(configuracao, 101);

            var retorno = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe }).Retorno;

            Assert.Equal(104, retorno.cStat);
            var protocolo = retorno.protNFe[0].infProt;
            Assert.Equal(100, protocolo.cStat);
            Assert.Equal(nfe.infNFe.Id.Substring(3), protocolo.chNFe);

            var consulta = servicos.NfeConsultaProtocolo(nfe.infNFe.Id.Substring(3)).Retorno;
            Assert.Equal(100, consulta.cStat);
            Assert.Equal(protocolo.nProt, consulta.protNFe.infProt.nProt);

            // A mesma nota outra vez é duplicidade.
            var repetida = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe }).Retorno;
            Assert.Equal(204, repetida.protNFe[0].infProt.cStat);
        }

        [Fact]
        public void ChaveComDigitoErradoENotaAlteradaDepoisDeAssinadaSaoRejeitadas()
        {
            var configuracao = _sefaz.Configuracao();
            var servicos = new ServicosNFe(configuracao);
            var nfe = _sefaz.NotaAssinada(configuracao, 102, errarDigito: true);

            var retorno = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe }).Retorno;

            Assert.Equal(253, retorno.protNFe[0].infProt.cStat);
            Assert.Equal(217, servicos.NfeConsultaProtocolo(nfe.infNFe.Id.Substring(3)).Retorno.cStat);

            var alterada = _sefaz.NotaAssinada(configuracao, 104);
            alterada.infNFe.ide.natOp = "OUTRA";
            retorno = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { alterada }).Retorno;
            Assert.Equal(297, retorno.protNFe[0].infProt.cStat);
        }

        [Fact]
        public void CartaDeCorrecaoECancelamento()
        {
            var configuracao = _sefaz.Configuracao();
            var servicos = new ServicosNFe(configuracao);
            var nfe = _sefaz.NotaAssinada(configuracao, 103);
            string chave = nfe.infNFe.Id.Substring(3);
            var protocolo = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe }).Retorno.protNFe[0].infProt;

            var carta = servicos.RecepcaoEventoCartaCorrecao(1, 1, chave, "Correcao do endereco de entrega", SefazFixture.Cnpj);
            Assert.Equal(128, carta.Retorno.cStat);
            Assert.Equal(135, carta.Retorno.retEvento[0].infEvento.cStat);
            Assert.Single(carta.ProcEventosNFe);

            // O cancelamento pede o protocolo de autorização certo.
            var errado = servicos.RecepcaoEventoCancelamento(1, 1, "135000000000000", chave, "Cancelamento por erro de digitacao", SefazFixture.Cnpj).Retorno;
            Assert.Equal(222, errado.retEvento[0].infEvento.cStat);

            var cancelamento = servicos.RecepcaoEventoCancelamento(1, 1, protocolo.nProt, chave, "Cancelamento por erro de digitacao", SefazFixture.Cnpj).Retorno;
            Assert.Equal(135, cancelamento.retEvento[0].infEvento.cStat);
            Assert.False(string.IsNullOrEmpty(cancelamento.retEvento[0].infEvento.nProt));

            var consulta = servicos.NfeConsultaProtocolo(chave).Retorno;
            Assert.Equal(101, consulta.cStat);
            Assert.Equal(2, consulta.procEventoNFe.Count);
        }
    
        [Fact]
        public void DestinatarioRecebeOResumoEDepoisDaCienciaANotaPorNsu()
        {
            const string cnpjDestinatario = "33000167000101";
            var configuracao = _sefaz.Configuracao();
            var servicos = new ServicosNFe(configuracao);
            var nfe = _sefaz.NotaAssinada(configuracao, 105, cnpjDestinatario: cnpjDestinatario);
            string chave = nfe.infNFe.Id.Substring(3);
            servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe });

            // Só o destinatário manifesta.
            Assert.Equal(596, servicos.RecepcaoEventoCienciaOperacao(1, 1, chave, SefazFixture.Cnpj).Retorno.retEvento[0].infEvento.cStat);
            Assert.Equal(135, servicos.RecepcaoEventoCienciaOperacao(1, 1, chave, cnpjDestinatario).Retorno.retEvento[0].infEvento.cStat);

            var distribuicao = servicos.NfeDistribuicaoDFe(cnpjDestinatario, 0L.ToString("D15")).Retorno;
            Assert.Equal(138, distribuicao.cStat);
            Assert.Equal(distribuicao.maxNSU, distribuicao.ultNSU);
            Assert.Equal(2, distribuicao.loteDistDFeInt.Length);
            Assert.StartsWith("<resNFe", NFeHelper.Unzip(distribuicao.loteDistDFeInt[0].Value));
            Assert.StartsWith("<nfeProc", NFeHelper.Unzip(distribuicao.loteDistDFeInt[1].Value));

            Assert.Equal(137, servicos.NfeDistribuicaoDFe(cnpjDestinatario, distribuicao.ultNSU).Retorno.cStat);
        }

        [Fact]
        public void InutilizacaoDeFaixa()
        {
            var configuracao = _sefaz.Configuracao();
            var servicos = new ServicosNFe(configuracao);
            const string justificativa = "Numeracao nao utilizada por falha no sistema emissor";

            var retorno = servicos.NfeInutilizacao(SefazFixture.Cnpj, DateTime.Now.Year, ModeloDocumentoNFe.NFe, 1, 200, 210, justificativa).Retorno;
            Assert.Equal(102, retorno.infInut.cStat);
            Assert.False(string.IsNullOrEmpty(retorno.infInut.nProt));

            Assert.Equal(256, servicos.NfeInutilizacao(SefazFixture.Cnpj, DateTime.Now.Year, ModeloDocumentoNFe.NFe, 1, 205, 215, justificativa).Retorno.infInut.cStat);
            var nfe = _sefaz.NotaAssinada(configuracao, 205);
            var autorizacao = servicos.NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe }).Retorno;
            Assert.Equal(206, autorizacao.protNFe[0].infProt.cStat);
        }
    }
}
