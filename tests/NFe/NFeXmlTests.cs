/*
 * Serializes an NFC-e inside nfeProc through FuncoesXml and reads it back. The test checks that
 * element names, their order, the default namespace and the code formats follow the layout. The
 * two items use different ICMS groups behind the same TipoICMS property. This shows that
 * serialization picks the element name from the concrete type and that deserialization rebuilds
 * that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using Xunit;

namespace MelbeTro.Tests.NFe
{
    public class NFeXmlTests
    {
        /// <summary>
        /// Every element is looked up in this namespace, because the serializer writes the NF-e
        /// namespace as the default with no prefix.
        /// </summary>
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

        [Fact]
        public void NfeProcIdaEVoltaComOsNomesDoLeiaute()
        {
            var nota = new MelbeTro.Domain.Entities.NFe.NFe
            {
                infNFe = new infNFe
                {
                    versao = "4.00",
                    Id = "NFe35240111222333000181650010000000101123456780",
                    // The Domain's code enums are set by their layout codes.
                    ide = new ide
                    {
                        cUF = (EstadoIBGE)35, mod = ModeloDocumentoNFe.NFCe, serie = 1, nNF = 10, tpNF = (TipoNFe)1, idDest = (DestinoOperacao)1,
                        tpImp = (TipoImpressao)4, tpEmis = (TipoEmissao)1, tpAmb = (TipoAmbiente)2, finNFe = (FinalidadeNfe)1,
                        indFinal = (ConsumidorFinal)1, indPres = PresencaComprador.Presencial, procEmi = ProcessoEmissao.AplicativoContribuinte
                    },
                    det = new List<det>
                    {
                        new det
                        {
                            // nItem is written as an attribute of det, not as a child element.
                            nItem = 1,
                            prod = new prod { cProd = "1", CFOP = 5102, vProd = 10m, indTot = IndicadorTotal.ValorItemCompoeTotalNota },
                            imposto = new imposto { ICMS = new ICMS { TipoICMS = new ICMS00 { orig = (OrigemMercadoria)0, CST = (Csticms)0, modBC = (ModalidadeBaseCalculo)3, vBC = 10m, pICMS = 18m, vICMS = 1.80m } } }
                        },
                        new det
                        {
                            nItem = 2,
                            prod = new prod { cProd = "2", CFOP = 5102, vProd = 5m },
                            imposto = new imposto { ICMS = new ICMS { TipoICMS = new ICMSSN102 { orig = (OrigemMercadoria)0, CSOSN = (Csosnicms)102 } } }
                        }
                    },
                    total = new total { ICMSTot = new ICMSTot { vProd = 15m, vNF = 15m } },
                    pag = new pag { detPag = new List<detPag> { new detPag { tPag = (FormaPagamento)1, vPag = 15m } } }
                }
            };
            // The next two lines write to infProt without creating it, so they rely on protNFe
            // providing that object itself.
            var proc = new nfeProc { versao = "4.00", NFe = nota, protNFe = new protNFe { versao = "4.00" } };
            proc.protNFe.infProt.cStat = 100;
            proc.protNFe.infProt.nProt = "135240000000001";

            var xml = FuncoesXml.ClasseParaXmlString(proc);
            // SEFAZ refuses prefixed names: the NF-e namespace is the default one.
            Assert.StartsWith("<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe", xml);
            var raiz = XElement.Parse(xml);

            // The root name must match both the local name and the namespace.
            Assert.Equal(Nfe + "nfeProc", raiz.Name);
            var infNFe = raiz.Element(Nfe + "NFe").Element(Nfe + "infNFe");
            // The order is compared as well as the names, so a property reordered in the entity
            // classes would break it; det repeats once per item.
            Assert.Equal(new[] { "ide", "det", "det", "total", "pag" }, infNFe.Elements().Select(e => e.Name.LocalName));
            // The NFCe enum value is written as the layout code 65, not as its member name.
            Assert.Equal("65", infNFe.Element(Nfe + "ide").Element(Nfe + "mod").Value);
            Assert.Equal("1", infNFe.Elements(Nfe + "det").First().Attribute("nItem").Value);

            // Each CST group is written under its own name, orig first; the Simples Nacional group
            // carries CSOSN and no CST.
            var icms00 = infNFe.Elements(Nfe + "det").First().Element(Nfe + "imposto").Element(Nfe + "ICMS").Element(Nfe + "ICMS00");
            // The CST value is written as two digits, so (Csticms)0 becomes "00"; the next
            // assertion checks it.
            Assert.Equal(new[] { "orig", "CST", "modBC", "vBC", "pICMS", "vICMS" }, icms00.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("00", icms00.Element(Nfe + "CST").Value);
            var icmsSn = infNFe.Elements(Nfe + "det").Last().Element(Nfe + "imposto").Element(Nfe + "ICMS").Element(Nfe + "ICMSSN102");
            Assert.Equal(new[] { "orig", "CSOSN" }, icmsSn.Elements().Select(e => e.Name.LocalName));
            // The payment type (FormaPagamento)1 is likewise padded to "01".
            Assert.Equal("01", infNFe.Element(Nfe + "pag").Element(Nfe + "detPag").Element(Nfe + "tPag").Value);
            Assert.Equal("100", raiz.Element(Nfe + "protNFe").Element(Nfe + "infProt").Element(Nfe + "cStat").Value);

            var lida = FuncoesXml.XmlStringParaClasse<nfeProc>(xml);
            // Reading back must rebuild the concrete ICMS group from its element name, and keep
            // the decimal 1.80.
            Assert.IsType<ICMS00>(lida.NFe.infNFe.det[0].imposto.ICMS.TipoICMS);
            Assert.Equal(1.80m, ((ICMS00)lida.NFe.infNFe.det[0].imposto.ICMS.TipoICMS).vICMS);
            Assert.IsType<ICMSSN102>(lida.NFe.infNFe.det[1].imposto.ICMS.TipoICMS);
            Assert.Equal(ModeloDocumentoNFe.NFCe, lida.NFe.infNFe.ide.mod);
            Assert.Equal("135240000000001", lida.protNFe.infProt.nProt);
        }
    }
}
