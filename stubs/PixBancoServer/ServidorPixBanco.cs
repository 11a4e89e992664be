// Stand-in for a bank's PIX API (the BACEN "API Pix" of a PSP, as the Application's BanrisulPixService and OAuth2Service call it):
// POST oauth/token (client_credentials with HTTP Basic client id and secret) gives a bearer token; with it,
// POST cob creates an immediate charge (txid, revisao, location and the BR Code "pix copia e cola"),
// GET cob/{txid} reads it and PATCH cob/{txid} removes it. POST pagar/{txid} is this stand-in's own route for
// tests: it pays an active charge as a payer's bank would, giving it an endToEndId. All kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Comum;

namespace PixBancoServer
{
    public class ServidorPixBanco : IDisposable
    {
        private const string Ispb = "92702067";
        private readonly ServidorHttp _http;
        private readonly object _trava = new object();
        private readonly string _caminhoBase;
        private readonly string _enderecoLocation;
        private readonly Dictionary<string, string> _clientes;
        private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, JObject> _cobrancas = new Dictionary<string, JObject>();
        private readonly Random _aleatorio = new Random();

        /// <param name="prefixo">e.g. http://127.0.0.1:8095/pix/homologacao/</param>
        /// <param name="clientes">client id -> client secret accepted by oauth/token</param>
        public ServidorPixBanco(string prefixo, IDictionary<string, string> clientes)
        {
            prefixo = prefixo.EndsWith("/") ? prefixo : prefixo + "/";
            _http = new ServidorHttp(prefixo, "application/json; charset=utf-8", Responder, ex => JsonConvert.SerializeObject(Erro("erro_interno", ex.Message)));
            var uri = new Uri(prefixo);
            _caminhoBase = uri.AbsolutePath;
            _enderecoLocation = uri.Authority + uri.AbsolutePath + "qr/v2/";
            _clientes = new Dictionary<string, string>(clientes);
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
        /// Requests are answered whether or not the caller presents a client certificate, whereas
        /// the API Pix of a PSP requires mutual TLS.
        /// </summary>
        private int Responder(HttpListenerRequest requisicao, out string resposta)
        {
            var corpo = ServidorHttp.LerCorpo(requisicao);
            var caminho = requisicao.Url.AbsolutePath;
            var rota = (caminho.StartsWith(_caminhoBase) ? caminho.Substring(_caminhoBase.Length) : caminho).Trim('/').Split('/');
            int status;
            resposta = JsonConvert.SerializeObject(Rotear(requisicao.HttpMethod, rota, requisicao.Headers["Authorization"], corpo, out status));
            return status;
        }

        private object Rotear(string metodo, string[] rota, string autorizacao, string corpo, out int status)
        {
            status = 200;
            if (metodo == "POST" && rota.Length == 2 && rota[0] == "oauth" && rota[1] == "token")
                return EmitirToken(autorizacao, corpo, out status);
            if (metodo == "POST" && rota.Length == 2 && rota[0] == "pagar")
                return Pagar(rota[1], out status);
            if (rota[0] != "cob" || rota.Length > 2)
            {
                status = 404;
                return Erro("nao_encontrado", "Rota inexistente.");
            }
            if (!TokenValido(autorizacao))
            {
                status = 401;
                return Erro("acesso_negado", "Token de acesso ausente, inválido ou expirado.");
            }
            if (metodo == "POST" && rota.Length == 1)
                return CriarCobranca(corpo, out status);
            if (rota.Length == 2 && (metodo == "GET" || metodo == "PATCH"))
            {
                lock (_trava)
                {
                    if (!_cobrancas.TryGetValue(rota[1], out var cobranca))
                    {
                        status = 404;
                        return Erro("cobranca_nao_encontrada", "Cobrança " + rota[1] + " não encontrada.");
                    }
                    return metodo == "GET" ? cobranca : RevisarCobranca(cobranca, corpo, out status);
                }
            }
            // PUT cob/{txid}, with which the API Pix creates a charge under a txid that the
            // receiver chooses, ends up here and gets 405, because only POST cob, GET cob/{txid}
            // and PATCH cob/{txid} are served.
            status = 405;
            return Erro("metodo_nao_permitido", metodo + " não é aceito nesta rota.");
        }

        private object EmitirToken(string autorizacao, string corpo, out int status)
        {
            string id = null, segredo = null;
            if (autorizacao != null && autorizacao.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var partes = Encoding.UTF8.GetString(Convert.FromBase64String(autorizacao.Substring(6).Trim())).Split(new[] { ':' }, 2);
                id = partes[0];
                segredo = partes.Length > 1 ? partes[1] : null;
            }
            if (id == null || !_clientes.TryGetValue(id, out var segredoCadastrado) || segredoCadastrado != segredo)
            {
                status = 401;
                return new { error = "invalid_client", error_description = "Credenciais do cliente inválidas." };
            }
            var formulario = corpo.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            if (!formulario.TryGetValue("grant_type", out var concessao) || concessao != "client_credentials")
            {
                status = 400;
                return new { error = "unsupported_grant_type", error_description = "Somente client_credentials." };
            }
            const int validade = 3600;
            var token = Guid.NewGuid().ToString("N");
            lock (_trava)
                _tokens[token] = DateTime.UtcNow.AddSeconds(validade);
            formulario.TryGetValue("scope", out var escopo);
            status = 200;
            return new { access_token = token, token_type = "Bearer", expires_in = validade, scope = escopo ?? "" };
        }

        private bool TokenValido(string autorizacao)
        {
            if (autorizacao == null || !autorizacao.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return false;
            lock (_trava)
                return _tokens.TryGetValue(autorizacao.Substring(7).Trim(), out var expira) && expira > DateTime.UtcNow;
        }

        private object CriarCobranca(string corpo, out int status)
        {
            var pedido = JObject.Parse(corpo);
            var chave = (string)pedido["chave"];
            var original = pedido["valor"]?["original"] as JValue;
            decimal valor = original == null ? 0 : Convert.ToDecimal(original.Value, CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(chave) || valor <= 0)
            {
                status = 400;
                return Erro("cobranca_invalida", "Informe a chave e um valor original positivo.");
            }

            var txid = Guid.NewGuid().ToString("N");
            var location = _enderecoLocation + Guid.NewGuid().ToString("N");
            // The receiver's name and city in the BR Code are fixed values here, whereas a PSP
            // takes them from the receiver's account.
            var cobranca = new JObject
            {
                ["calendario"] = new JObject
                {
                    ["criacao"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    ["expiracao"] = (long?)pedido["calendario"]?["expiracao"] ?? 86400
                },
                ["txid"] = txid,
                ["revisao"] = 0,
                ["loc"] = new JObject { ["id"] = _cobrancas.Count + 1, ["location"] = location, ["tipoCob"] = "cob" },
                ["location"] = location,
                ["status"] = "ATIVA",
                ["valor"] = new JObject
                {
                    ["original"] = valor.ToString("0.00", CultureInfo.InvariantCulture),
                    ["modalidadeAlteracao"] = (int?)pedido["valor"]["modalidadeAlteracao"] ?? 0
                },
                ["chave"] = chave,
                ["pixCopiaECola"] = MontarBrCode(location, valor, "MELBETRO RECEBEDOR", "PORTO ALEGRE"),
                ["pix"] = new JArray()
            };
            foreach (var campo in new[] { "devedor", "solicitacaoPagador", "infoAdicionais" })
                if (pedido[campo] != null)
                    cobranca[campo] = pedido[campo];
            lock (_trava)
                _cobrancas[txid] = cobranca;
            status = 201;
            return cobranca;
        }

        /// <summary>PATCH cob/{txid}: the receiver may only remove a charge that is still active.</summary>
        private object RevisarCobranca(JObject cobranca, string corpo, out int status)
        {
            // Only the status is read from the PATCH body, so a request that changes valor,
            // devedor, calendario or any other field the API Pix lets a receiver revise still
            // answers 200, but the charge is unchanged.
            var novoStatus = (string)JObject.Parse(corpo)["status"];
            if (novoStatus != null && novoStatus != "REMOVIDA_PELO_USUARIO_RECEBEDOR")
            {
                status = 400;
                return Erro("status_invalido", "O recebedor só pode alterar o status para REMOVIDA_PELO_USUARIO_RECEBEDOR.");
            }
            if ((string)cobranca["status"] != "ATIVA")
            {
                status = 400;
                return Erro("cobranca_nao_ativa", "A cobrança está " + cobranca["status"] + ".");
            }
            if (novoStatus != null)
            {
                cobranca["status"] = novoStatus;
                cobranca["revisao"] = (int)cobranca["revisao"] + 1;
            }
            status = 200;
            return cobranca;
        }

        private object Pagar(string txid, out int status)
        {
            lock (_trava)
            {
                if (!_cobrancas.TryGetValue(txid, out var cobranca))
                {
                    status = 404;
                    return Erro("cobranca_nao_encontrada", "Cobrança " + txid + " não encontrada.");
                }
                if ((string)cobranca["status"] != "ATIVA")
                {
                    status = 400;
                    return Erro("cobranca_nao_ativa", "A cobrança está " + cobranca["status"] + ".");
                }
                var agora = DateTime.UtcNow;
                const string alfabeto = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                var pix = new JObject
                {
                    ["endToEndId"] = "E" + Ispb + agora.ToString("yyyyMMddHHmm") + new string(Enumerable.Range(0, 11).Select(_ => alfabeto[_aleatorio.Next(alfabeto.Length)]).ToArray()),
                    ["txid"] = txid,
                    ["valor"] = cobranca["valor"]["original"],
                    ["horario"] = agora.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                };
                ((JArray)cobranca["pix"]).Add(pix);
                cobranca["status"] = "CONCLUIDA";
                status = 200;
                return pix;
            }
        }

        private static object Erro(string tipo, string detalhe)
        {
            return new { type = tipo, title = tipo, detail = detalhe };
        }

        /// <summary>
        /// The dynamic BR Code (EMV QR Code MPM of the Pix arrangement): ID-length-value fields, the charge's location
        /// under the GUI br.gov.bcb.pix, and the CRC16-CCITT (poly 0x1021, init 0xFFFF) of all that precedes it.
        /// </summary>
        public static string MontarBrCode(string location, decimal valor, string nomeRecebedor, string cidade)
        {
            var payload = Campo("00", "01") + Campo("01", "12")
                + Campo("26", Campo("00", "br.gov.bcb.pix") + Campo("25", location))
                + Campo("52", "0000") + Campo("53", "986") + Campo("54", valor.ToString("0.00", CultureInfo.InvariantCulture))
                + Campo("58", "BR") + Campo("59", nomeRecebedor.Length > 25 ? nomeRecebedor.Substring(0, 25) : nomeRecebedor)
                + Campo("60", cidade.Length > 15 ? cidade.Substring(0, 15) : cidade)
                + Campo("62", Campo("05", "***")) + "6304";
            ushort crc = 0xFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(payload))
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return payload + crc.ToString("X4");
        }

        private static string Campo(string id, string valor)
        {
            return id + valor.Length.ToString("00") + valor;
        }
    }
}
