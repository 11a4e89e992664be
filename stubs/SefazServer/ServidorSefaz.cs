// Stand-in for the SEFAZ NF-e/NFC-e web services (state authorizer and Ambiente Nacional): status,
// authorization, protocol query, events (cancellation, correction letter, recipient's manifestation),
// disabling of number ranges and the distribution of documents of interest by NSU. It receives the
// SOAP 1.2 envelopes the client sends to any path under its prefix, checks the XML signatures and
// the access keys, keeps in memory what it authorized and answers in the NF-e layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Stubs.Comum;

namespace SefazServer
{
    public class ServidorSefaz : IDisposable
    {
        private const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";
        private const string NsNFe = "http://www.portalfiscal.inf.br/nfe";
        private const string VerAplic = "SefazServer_1.0";

        private readonly ServidorHttp _http;
        private readonly object _trava = new object();
        private readonly Dictionary<string, NotaAutorizada> _notas = new Dictionary<string, NotaAutorizada>();
        private readonly List<FaixaInutilizada> _inutilizadas = new List<FaixaInutilizada>();
        private readonly Dictionary<string, List<DocumentoDistribuido>> _distribuicao = new Dictionary<string, List<DocumentoDistribuido>>();
        private long _ultimoProtocolo;

        private class NotaAutorizada
        {
            public string Chave, XmlNFe, XmlProtNFe, CnpjEmitente, CnpjDestinatario, NomeEmitente, IeEmitente, DhEmi, DigVal, DhRecbto, NProt, VNF, TpNF;
            public int Modelo, Serie, CStat = 100;
            public long Numero;
            public List<string> Eventos = new List<string>();
            public HashSet<string> SequenciasEvento = new HashSet<string>();
        }

        private class FaixaInutilizada
        {
            public string Cnpj;
            public int Modelo, Serie;
            public long Inicial, Final;
        }

        private class DocumentoDistribuido
        {
            public long Nsu;
            public string Schema, Xml;
        }

        /// <param name="prefixo">e.g. http://127.0.0.1:8091/nfe/</param>
        public ServidorSefaz(string prefixo)
        {
            _http = new ServidorHttp(prefixo.EndsWith("/") ? prefixo : prefixo + "/", "application/soap+xml; charset=utf-8", Responder, Falha);
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        /// <summary>
        /// No client certificate is asked for here, whereas the SEFAZ web services require mutual
        /// TLS with the taxpayer's ICP-Brasil certificate.
        /// </summary>
        private int Responder(HttpListenerRequest requisicao, out string resposta)
        {
            resposta = Processar(ServidorHttp.LerCorpo(requisicao));
            return 200;
        }

        private static string Falha(Exception ex)
        {
            return "<soap12:Envelope xmlns:soap12=\"" + Soap12 + "\"><soap12:Body><soap12:Fault><soap12:Code><soap12:Value>soap12:Receiver</soap12:Value></soap12:Code>"
                + "<soap12:Reason><soap12:Text xml:lang=\"pt-BR\">" + Esc(ex.Message) + "</soap12:Text></soap12:Reason></soap12:Fault></soap12:Body></soap12:Envelope>";
        }

        /// <summary>Lê o envelope, despacha pela raiz da mensagem e devolve o envelope da resposta.</summary>
        public string Processar(string envelope)
        {
            var soap = new XmlDocument { PreserveWhitespace = true };
            soap.LoadXml(envelope);
            var dados = soap.GetElementsByTagName("nfeDadosMsg").Cast<XmlElement>().FirstOrDefault();
            string xmlMensagem;
            string nsWsdl;
            if (dados != null)
            {
                var raiz = dados.ChildNodes.OfType<XmlElement>().FirstOrDefault() ?? throw new Exception("nfeDadosMsg vazio");
                xmlMensagem = raiz.OuterXml;
                nsWsdl = dados.NamespaceURI;
            }
            else
            {
                var zip = soap.GetElementsByTagName("nfeDadosMsgZip").Cast<XmlElement>().FirstOrDefault() ?? throw new Exception("Envelope sem nfeDadosMsg");
                using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(zip.InnerText.Trim())), CompressionMode.Decompress))
                using (var leitor = new StreamReader(gzip, Encoding.UTF8))
                    xmlMensagem = leitor.ReadToEnd();
                nsWsdl = zip.NamespaceURI;
            }

            // A mensagem vai para um documento só seu: a assinatura foi calculada sobre ela fora do envelope.
            var mensagem = new XmlDocument { PreserveWhitespace = true };
            mensagem.LoadXml(xmlMensagem);
            var m = mensagem.DocumentElement;

            string retorno;
            lock (_trava)
            {
                switch (m.LocalName)
                {
                    case "consStatServ": retorno = StatusServico(m); break;
                    case "enviNFe": retorno = Autorizacao(m); break;
                    case "consSitNFe": retorno = ConsultaProtocolo(m); break;
                    case "envEvento": retorno = RecepcaoEvento(m); break;
                    case "inutNFe": retorno = Inutilizacao(m); break;
                    case "distDFeInt": retorno = Distribuicao(m); break;
                    default: throw new Exception("Mensagem não reconhecida: " + m.LocalName);
                }
            }
            return "<soap12:Envelope xmlns:soap12=\"" + Soap12 + "\"><soap12:Body><nfeResultMsg xmlns=\"" + nsWsdl + "\">" + retorno
                + "</nfeResultMsg></soap12:Body></soap12:Envelope>";
        }

        #region Serviços

        private string StatusServico(XmlElement m)
        {
            return "<retConsStatServ versao=\"4.00\" xmlns=\"" + NsNFe + "\"><tpAmb>" + Txt(m, "tpAmb") + "</tpAmb><verAplic>" + VerAplic
                + "</verAplic><cStat>107</cStat><xMotivo>Servico em Operacao</xMotivo><cUF>" + Txt(m, "cUF") + "</cUF><dhRecbto>" + Agora()
                + "</dhRecbto><tMed>1</tMed></retConsStatServ>";
        }

        private string Autorizacao(XmlElement m)
        {
            var nfes = Filhos(m, "NFe");
            string tpAmb = nfes.Count > 0 ? Txt(nfes[0], "tpAmb") : "2";
            string cUF = nfes.Count > 0 ? Txt(nfes[0], "cUF") : "";
            bool sincrono = Txt(m, "indSinc") == "1";
            string cabecalho = "<retEnviNFe versao=\"4.00\" xmlns=\"" + NsNFe + "\"><tpAmb>" + tpAmb + "</tpAmb><verAplic>" + VerAplic + "</verAplic>";

            if (sincrono && nfes.Count > 1)
                return cabecalho + "<cStat>452</cStat><xMotivo>Rejeicao: Solicitada resposta sincrona para Lote com mais de uma NF-e</xMotivo><cUF>" + cUF
                    + "</cUF><dhRecbto>" + Agora() + "</dhRecbto></retEnviNFe>";

            var protocolos = nfes.Select(AutorizarNFe).ToList();
            // In asynchronous mode the notes are authorized and stored at once and their protocols
            // are discarded; there is no consReciNFe route (it falls to the default case and
            // throws). At SEFAZ the client instead fetches the result with the receipt number
            // through NFeRetAutorizacao.
            if (!sincrono)
                return cabecalho + "<cStat>103</cStat><xMotivo>Lote recebido com sucesso</xMotivo><cUF>" + cUF + "</cUF><dhRecbto>" + Agora()
                    + "</dhRecbto><infRec><nRec>" + cUF + NovoNumero(13) + "</nRec><tMed>1</tMed></infRec></retEnviNFe>";
            return cabecalho + "<cStat>104</cStat><xMotivo>Lote processado</xMotivo><cUF>" + cUF + "</cUF><dhRecbto>" + Agora() + "</dhRecbto>"
                + string.Concat(protocolos) + "</retEnviNFe>";
        }

        /// <summary>Valida uma NF-e do lote e, passando, autoriza e guarda. Devolve o protNFe.</summary>
        private string AutorizarNFe(XmlElement nfe)
        {
            // No XML schema validation is done here, and of the business rules only the signature,
            // the key and duplicate or disabled numbers are checked. SEFAZ validates the whole
            // layout and many more rules, such as the emission date and the emitter's
            // registration, before it authorizes.
            var infNFe = Filho(nfe, "infNFe");
            string id = infNFe?.GetAttribute("Id") ?? "";
            string chave = id.StartsWith("NFe") ? id.Substring(3) : id;
            string tpAmb = Txt(nfe, "tpAmb");

            int cStat = 0;
            string xMotivo = null;
            if (!AssinaturaValida(nfe))
            { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (chave.Length != 44 || !chave.All(char.IsDigit) || DigitoChave(chave.Substring(0, 43)) != chave[43] - '0')
            { cStat = 253; xMotivo = "Rejeicao: Digito Verificador da chave de acesso composta invalida"; }
            else if (chave != ChaveDosCampos(infNFe))
            { cStat = 502; xMotivo = "Rejeicao: Erro na Chave de Acesso - Campo Id nao corresponde a concatenacao dos campos correspondentes"; }
            else if (_notas.ContainsKey(chave))
            { cStat = 204; xMotivo = "Rejeicao: Duplicidade de NF-e [nProt:" + _notas[chave].NProt + "]"; }

            string cnpjEmit = Txt(Filho(infNFe, "emit"), "CNPJ") ?? Txt(Filho(infNFe, "emit"), "CPF");
            int modelo = int.Parse(Txt(infNFe, "mod") ?? "0");
            int serie = int.Parse(Txt(infNFe, "serie") ?? "0");
            long numero = long.Parse(Txt(infNFe, "nNF") ?? "0");
            if (cStat == 0 && _notas.Values.Any(n => n.CnpjEmitente == cnpjEmit && n.Modelo == modelo && n.Serie == serie && n.Numero == numero))
            { cStat = 539; xMotivo = "Rejeicao: Duplicidade de NF-e com diferenca na Chave de Acesso"; }
            if (cStat == 0 && _inutilizadas.Any(f => f.Cnpj == cnpjEmit && f.Modelo == modelo && f.Serie == serie && f.Inicial <= numero && numero <= f.Final))
            { cStat = 206; xMotivo = "Rejeicao: NF-e ja esta inutilizada na Base de dados da SEFAZ"; }

            string dhRecbto = Agora();
            if (cStat != 0)
                return "<protNFe versao=\"4.00\"><infProt><tpAmb>" + tpAmb + "</tpAmb><verAplic>" + VerAplic + "</verAplic><chNFe>" + Esc(chave)
                    + "</chNFe><dhRecbto>" + dhRecbto + "</dhRecbto><cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo></infProt></protNFe>";

            var dest = Filho(infNFe, "dest");
            var nota = new NotaAutorizada
            {
                Chave = chave,
                XmlNFe = nfe.OuterXml,
                CnpjEmitente = cnpjEmit,
                CnpjDestinatario = dest == null ? null : Txt(dest, "CNPJ") ?? Txt(dest, "CPF"),
                NomeEmitente = Txt(Filho(infNFe, "emit"), "xNome"),
                IeEmitente = Txt(Filho(infNFe, "emit"), "IE"),
                DhEmi = Txt(infNFe, "dhEmi"),
                TpNF = Txt(infNFe, "tpNF") ?? "1",
                VNF = Txt(Filho(Filho(infNFe, "total"), "ICMSTot"), "vNF") ?? "0.00",
                DigVal = nfe.GetElementsByTagName("DigestValue").Cast<XmlElement>().FirstOrDefault()?.InnerText,
                DhRecbto = dhRecbto,
                NProt = NovoProtocolo(chave.Substring(0, 2)),
                Modelo = modelo,
                Serie = serie,
                Numero = numero
            };
            nota.XmlProtNFe = "<protNFe versao=\"4.00\"><infProt Id=\"ID" + nota.NProt + "\"><tpAmb>" + tpAmb + "</tpAmb><verAplic>" + VerAplic + "</verAplic><chNFe>"
                + chave + "</chNFe><dhRecbto>" + dhRecbto + "</dhRecbto><nProt>" + nota.NProt + "</nProt><digVal>" + nota.DigVal
                + "</digVal><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe>";
            _notas[chave] = nota;

            // Only the recipient in dest gets the summary here. SEFAZ also makes the note
            // available through DistDFe to the parties listed in autXML.
            if (!string.IsNullOrEmpty(nota.CnpjDestinatario))
                Distribuir(nota.CnpjDestinatario, "resNFe_v1.01.xsd", ResumoNFe(nota));
            return nota.XmlProtNFe;
        }

        private string ConsultaProtocolo(XmlElement m)
        {
            string chave = Txt(m, "chNFe");
            string inicio = "<retConsSitNFe versao=\"4.00\" xmlns=\"" + NsNFe + "\"><tpAmb>" + Txt(m, "tpAmb") + "</tpAmb><verAplic>" + VerAplic + "</verAplic>";
            NotaAutorizada nota;
            if (!_notas.TryGetValue(chave ?? "", out nota))
                return inicio + "<cStat>217</cStat><xMotivo>Rejeicao: NF-e nao consta na base de dados da SEFAZ</xMotivo><cUF>" + Esc((chave ?? "").PadRight(2).Substring(0, 2))
                    + "</cUF><dhRecbto>" + Agora() + "</dhRecbto><chNFe>" + Esc(chave) + "</chNFe></retConsSitNFe>";
            string xMotivo = nota.CStat == 101 ? "Cancelamento de NF-e homologado" : "Autorizado o uso da NF-e";
            return inicio + "<cStat>" + nota.CStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo><cUF>" + chave.Substring(0, 2) + "</cUF><dhRecbto>" + Agora()
                + "</dhRecbto><chNFe>" + chave + "</chNFe>" + nota.XmlProtNFe + string.Concat(nota.Eventos) + "</retConsSitNFe>";
        }

        private string RecepcaoEvento(XmlElement m)
        {
            var retornos = new StringBuilder();
            string tpAmb = "2", cOrgao = "91";
            foreach (var evento in Filhos(m, "evento"))
            {
                var inf = Filho(evento, "infEvento");
                tpAmb = Txt(inf, "tpAmb");
                cOrgao = Txt(inf, "cOrgao");
                retornos.Append(RegistrarEvento(evento, inf));
            }
            return "<retEnvEvento versao=\"1.00\" xmlns=\"" + NsNFe + "\"><idLote>" + Txt(m, "idLote") + "</idLote><tpAmb>" + tpAmb + "</tpAmb><verAplic>" + VerAplic
                + "</verAplic><cOrgao>" + cOrgao + "</cOrgao><cStat>128</cStat><xMotivo>Lote de Evento Processado</xMotivo>" + retornos + "</retEnvEvento>";
        }

        private string RegistrarEvento(XmlElement evento, XmlElement inf)
        {
            string chave = Txt(inf, "chNFe") ?? "";
            string tpEvento = Txt(inf, "tpEvento");
            string nSeq = Txt(inf, "nSeqEvento");
            string autor = Txt(inf, "CNPJ") ?? Txt(inf, "CPF");
            var det = Filho(inf, "detEvento");
            NotaAutorizada nota;
            _notas.TryGetValue(chave, out nota);

            int cStat;
            string xMotivo;
            if (!AssinaturaValida(evento))
            { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (chave.Length != 44 || !chave.All(char.IsDigit) || DigitoChave(chave.Substring(0, 43)) != chave[43] - '0')
            { cStat = 236; xMotivo = "Rejeicao: Chave de Acesso com digito verificador invalido"; }
            else if (inf.GetAttribute("Id") != "ID" + tpEvento + chave + int.Parse(nSeq).ToString("00"))
            { cStat = 572; xMotivo = "Rejeicao: Erro Atributo ID do evento nao corresponde a concatenacao dos campos (ID + tpEvento + chNFe + nSeqEvento)"; }
            else if (nota == null)
            { cStat = 494; xMotivo = "Rejeicao: Chave de Acesso inexistente"; }
            else if (nota.SequenciasEvento.Contains(tpEvento + "/" + nSeq))
            { cStat = 573; xMotivo = "Rejeicao: Duplicidade de evento"; }
            else if (tpEvento == "110111" && nota.CStat == 101)
            { cStat = 218; xMotivo = "Rejeicao: NF-e ja esta cancelada na base de dados da SEFAZ"; }
            else if (tpEvento == "110111" && Txt(det, "nProt") != nota.NProt)
            { cStat = 222; xMotivo = "Rejeicao: Protocolo de Autorizacao de Uso difere do cadastrado"; }
            else if (tpEvento == "110111" && autor != nota.CnpjEmitente || tpEvento == "110110" && autor != nota.CnpjEmitente)
            { cStat = 574; xMotivo = "Rejeicao: O autor do evento diverge do emissor da NF-e"; }
            else if (tpEvento == "110110" && nota.CStat == 101)
            { cStat = 650; xMotivo = "Rejeicao: Evento de Carta de Correcao para NF-e cancelada"; }
            else if (tpEvento == "110110" && (Txt(det, "xCorrecao") ?? "").Length < 15)
            { cStat = 225; xMotivo = "Rejeicao: Falha no Schema XML (xCorrecao com menos de 15 caracteres)"; }
            else if (tpEvento.StartsWith("2102") && autor != nota.CnpjDestinatario)
            { cStat = 596; xMotivo = "Rejeicao: Evento apenas pode ser informado pelo Destinatario da NF-e"; }
            else
            { cStat = 135; xMotivo = "Evento registrado e vinculado a NF-e"; }

            string nProt = cStat == 135 ? NovoProtocolo(chave.Substring(0, 2)) : null;
            string retEvento = "<retEvento versao=\"1.00\"><infEvento" + (nProt != null ? " Id=\"ID" + nProt + "\"" : "") + "><tpAmb>" + Txt(inf, "tpAmb") + "</tpAmb><verAplic>"
                + VerAplic + "</verAplic><cOrgao>" + Txt(inf, "cOrgao") + "</cOrgao><cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo><chNFe>" + Esc(chave)
                + "</chNFe><tpEvento>" + tpEvento + "</tpEvento><xEvento>" + DescricaoEvento(tpEvento) + "</xEvento><nSeqEvento>" + nSeq + "</nSeqEvento><dhRegEvento>"
                + Agora() + "</dhRegEvento>" + (nProt != null ? "<nProt>" + nProt + "</nProt>" : "") + "</infEvento></retEvento>";

            if (cStat == 135)
            {
                nota.SequenciasEvento.Add(tpEvento + "/" + nSeq);
                string proc = "<procEventoNFe versao=\"1.00\" xmlns=\"" + NsNFe + "\">" + evento.OuterXml + retEvento + "</procEventoNFe>";
                nota.Eventos.Add(proc);
                if (tpEvento == "110111")
                    nota.CStat = 101;
                // O destinatário recebe os eventos da nota; ao confirmar ou dar ciência, a nota inteira.
                if (!string.IsNullOrEmpty(nota.CnpjDestinatario) && !tpEvento.StartsWith("2102"))
                    Distribuir(nota.CnpjDestinatario, "procEventoNFe_v1.00.xsd", proc);
                if (tpEvento == "210200" || tpEvento == "210210")
                    Distribuir(nota.CnpjDestinatario, "procNFe_v4.00.xsd", NfeProc(nota));
            }
            return retEvento;
        }

        private string Inutilizacao(XmlElement m)
        {
            var inf = Filho(m, "infInut");
            string cnpj = Txt(inf, "CNPJ"), ano = Txt(inf, "ano"), cUF = Txt(inf, "cUF");
            int modelo = int.Parse(Txt(inf, "mod")), serie = int.Parse(Txt(inf, "serie"));
            long inicial = long.Parse(Txt(inf, "nNFIni")), final = long.Parse(Txt(inf, "nNFFin"));

            int cStat;
            string xMotivo;
            if (!AssinaturaValida(m))
            { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (inf.GetAttribute("Id") != "ID" + cUF + ano + cnpj + modelo.ToString("00") + serie.ToString("000") + inicial.ToString("000000000") + final.ToString("000000000"))
            { cStat = 242; xMotivo = "Rejeicao: Elemento infInut com Id invalido"; }
            else if (inicial > final)
            { cStat = 220; xMotivo = "Rejeicao: Numero inicial maior que o numero final"; }
            else if (_notas.Values.Any(n => n.CnpjEmitente == cnpj && n.Modelo == modelo && n.Serie == serie && inicial <= n.Numero && n.Numero <= final))
            { cStat = 241; xMotivo = "Rejeicao: Um numero da faixa ja foi utilizado"; }
            else if (_inutilizadas.Any(f => f.Cnpj == cnpj && f.Modelo == modelo && f.Serie == serie && f.Inicial <= final && inicial <= f.Final))
            { cStat = 256; xMotivo = "Rejeicao: Uma NF-e da faixa ja esta inutilizada na Base de dados da SEFAZ"; }
            else
            { cStat = 102; xMotivo = "Inutilizacao de numero homologado"; }

            string nProt = null;
            if (cStat == 102)
            {
                nProt = NovoProtocolo(cUF);
                _inutilizadas.Add(new FaixaInutilizada { Cnpj = cnpj, Modelo = modelo, Serie = serie, Inicial = inicial, Final = final });
            }
            return "<retInutNFe versao=\"4.00\" xmlns=\"" + NsNFe + "\"><infInut" + (nProt != null ? " Id=\"ID" + nProt + "\"" : "") + "><tpAmb>" + Txt(inf, "tpAmb")
                + "</tpAmb><verAplic>" + VerAplic + "</verAplic><cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo><cUF>" + cUF + "</cUF><ano>" + ano
                + "</ano><CNPJ>" + cnpj + "</CNPJ><mod>" + modelo + "</mod><serie>" + serie + "</serie><nNFIni>" + inicial + "</nNFIni><nNFFin>" + final
                + "</nNFFin><dhRecbto>" + Agora() + "</dhRecbto>" + (nProt != null ? "<nProt>" + nProt + "</nProt>" : "") + "</infInut></retInutNFe>";
        }

        /// <summary>Documentos do interessado: os seguintes ao último NSU (até 50), um NSU ou uma chave.</summary>
        private string Distribuicao(XmlElement m)
        {
            string interessado = Txt(m, "CNPJ") ?? Txt(m, "CPF");
            List<DocumentoDistribuido> documentos;
            if (!_distribuicao.TryGetValue(interessado, out documentos))
                documentos = new List<DocumentoDistribuido>();
            long maxNsu = documentos.Count == 0 ? 0 : documentos.Max(d => d.Nsu);

            var encontrados = new List<DocumentoDistribuido>();
            long ultNsu = maxNsu;
            int cStat = 137;
            string xMotivo = "Nenhum documento localizado";
            if (Filho(m, "distNSU") != null)
            {
                long pedido = long.Parse(Txt(Filho(m, "distNSU"), "ultNSU"));
                encontrados = documentos.Where(d => d.Nsu > pedido).OrderBy(d => d.Nsu).Take(50).ToList();
                ultNsu = encontrados.Count > 0 ? encontrados.Last().Nsu : maxNsu;
            }
            else if (Filho(m, "consNSU") != null)
            {
                long nsu = long.Parse(Txt(Filho(m, "consNSU"), "NSU"));
                encontrados = documentos.Where(d => d.Nsu == nsu).ToList();
            }
            else
            {
                string chave = Txt(Filho(m, "consChNFe"), "chNFe");
                NotaAutorizada nota;
                if (_notas.TryGetValue(chave ?? "", out nota))
                {
                    if (nota.CnpjDestinatario == interessado || nota.CnpjEmitente == interessado)
                        encontrados.Add(new DocumentoDistribuido { Nsu = 0, Schema = "procNFe_v4.00.xsd", Xml = NfeProc(nota) });
                    else
                    { cStat = 640; xMotivo = "Rejeicao: CNPJ/CPF do interessado nao possui permissao para consultar esta NF-e"; }
                }
            }
            if (encontrados.Count > 0)
            { cStat = 138; xMotivo = "Documento localizado"; }

            var lote = new StringBuilder();
            foreach (var d in encontrados)
                lote.Append("<docZip NSU=\"" + d.Nsu.ToString("D15") + "\" schema=\"" + d.Schema + "\">" + Compactar(d.Xml) + "</docZip>");
            return "<retDistDFeInt versao=\"1.01\" xmlns=\"" + NsNFe + "\"><tpAmb>" + Txt(m, "tpAmb") + "</tpAmb><verAplic>" + VerAplic + "</verAplic><cStat>" + cStat
                + "</cStat><xMotivo>" + xMotivo + "</xMotivo><dhResp>" + Agora() + "</dhResp><ultNSU>" + ultNsu.ToString("D15") + "</ultNSU><maxNSU>"
                + maxNsu.ToString("D15") + "</maxNSU>" + (lote.Length > 0 ? "<loteDistDFeInt>" + lote + "</loteDistDFeInt>" : "") + "</retDistDFeInt>";
        }

        #endregion

        #region Regras e auxiliares

        /// <summary>Há uma assinatura e ela confere: o digest do elemento referenciado e o valor, com o certificado do KeyInfo.</summary>
        private static bool AssinaturaValida(XmlElement elemento)
        {
            var assinatura = elemento.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Signature" && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);
            if (assinatura == null)
                return false;
            try
            {
                var documento = new XmlDocument { PreserveWhitespace = true };
                documento.LoadXml(elemento.OuterXml);
                var signedXml = new SignedXml(documento);
                signedXml.LoadXml((XmlElement)documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                var certificado = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(k => k.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
                // With verifySignatureOnly set to true, CheckSignature only tests the digest and
                // signature value against the KeyInfo certificate, without checking the chain,
                // validity or revocation. SEFAZ also requires an ICP-Brasil certificate that is
                // valid and belongs to the emitter.
                return certificado != null && signedXml.CheckSignature(certificado, true);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>Dígito verificador da chave de acesso: módulo 11 dos 43 dígitos, pesos 2 a 9 da direita.</summary>
        public static int DigitoChave(string chave43)
        {
            int soma = 0, peso = 2;
            for (int i = chave43.Length - 1; i >= 0; i--)
            {
                soma += (chave43[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        /// <summary>A chave que os campos do ide e do emitente compõem.</summary>
        private static string ChaveDosCampos(XmlElement infNFe)
        {
            var ide = Filho(infNFe, "ide");
            var emit = Filho(infNFe, "emit");
            string dhEmi = Txt(ide, "dhEmi") ?? "";
            string aamm = dhEmi.Length >= 7 ? dhEmi.Substring(2, 2) + dhEmi.Substring(5, 2) : "";
            string documento = (Txt(emit, "CNPJ") ?? Txt(emit, "CPF") ?? "").PadLeft(14, '0');
            int serie, cDV;
            long nNF;
            int.TryParse(Txt(ide, "serie"), out serie);
            long.TryParse(Txt(ide, "nNF"), out nNF);
            int.TryParse(Txt(ide, "cDV"), out cDV);
            return Txt(ide, "cUF") + aamm + documento + Txt(ide, "mod") + serie.ToString("000") + nNF.ToString("000000000") + Txt(ide, "tpEmis")
                + (Txt(ide, "cNF") ?? "").PadLeft(8, '0') + cDV;
        }

        private string NovoProtocolo(string cUF)
        {
            return "1" + cUF + DateTime.Now.ToString("yy") + NovoNumero(10);
        }

        private string NovoNumero(int digitos)
        {
            return (++_ultimoProtocolo).ToString(new string('0', digitos));
        }

        private void Distribuir(string interessado, string schema, string xml)
        {
            List<DocumentoDistribuido> documentos;
            if (!_distribuicao.TryGetValue(interessado, out documentos))
                _distribuicao[interessado] = documentos = new List<DocumentoDistribuido>();
            documentos.Add(new DocumentoDistribuido { Nsu = documentos.Count + 1, Schema = schema, Xml = xml });
        }

        private static string NfeProc(NotaAutorizada nota)
        {
            return "<nfeProc versao=\"4.00\" xmlns=\"" + NsNFe + "\">" + nota.XmlNFe + nota.XmlProtNFe + "</nfeProc>";
        }

        private static string ResumoNFe(NotaAutorizada nota)
        {
            return "<resNFe versao=\"1.01\" xmlns=\"" + NsNFe + "\"><chNFe>" + nota.Chave + "</chNFe><CNPJ>" + nota.CnpjEmitente + "</CNPJ><xNome>" + Esc(nota.NomeEmitente)
                + "</xNome><IE>" + Esc(nota.IeEmitente) + "</IE><dhEmi>" + nota.DhEmi + "</dhEmi><tpNF>" + nota.TpNF + "</tpNF><vNF>" + nota.VNF + "</vNF><digVal>" + nota.DigVal
                + "</digVal><dhRecbto>" + nota.DhRecbto + "</dhRecbto><nProt>" + nota.NProt + "</nProt><cSitNFe>1</cSitNFe></resNFe>";
        }

        private static string DescricaoEvento(string tpEvento)
        {
            switch (tpEvento)
            {
                case "110110": return "Carta de Correcao registrada";
                case "110111": return "Cancelamento registrado";
                case "210200": return "Confirmacao da Operacao";
                case "210210": return "Ciencia da Operacao";
                case "210220": return "Desconhecimento da Operacao";
                case "210240": return "Operacao nao Realizada";
                default: return "Evento";
            }
        }

        private static string Compactar(string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            using (var saida = new MemoryStream())
            {
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return Convert.ToBase64String(saida.ToArray());
            }
        }

        private static List<XmlElement> Filhos(XmlElement pai, string nome)
        {
            return pai == null ? new List<XmlElement>() : pai.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == nome).ToList();
        }

        private static XmlElement Filho(XmlElement pai, string nome)
        {
            return Filhos(pai, nome).FirstOrDefault();
        }

        /// <summary>Texto do primeiro elemento com o nome abaixo do pai (em qualquer nível), ou null.</summary>
        private static string Txt(XmlElement pai, string nome)
        {
            if (pai == null)
                return null;
            var e = pai.GetElementsByTagName(nome, NsNFe).Cast<XmlElement>().FirstOrDefault() ?? pai.GetElementsByTagName(nome).Cast<XmlElement>().FirstOrDefault();
            return e?.InnerText;
        }

        private static string Agora()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        private static string Esc(string texto)
        {
            return texto == null ? "" : SecurityElement.Escape(texto);
        }

        #endregion
    }
}
