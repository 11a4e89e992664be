// Stand-in for the Softdesk help-desk API (header hash_api required), the routes HelpDeskSoftdesk calls:
//   GET  api/api.php/<cliente|filial|usuario>?<campo>=<valor>   the record whose field equals the value, as
//        {"mensagem", "objeto"} (a branch carries its client, a user its client and branch); 404 when none
//   POST api/api.php/<cliente|filial|usuario>                  registers one (a branch names its client by
//        codigo, a user its client and branch; logins are unique) and answers it with its new codigo
//   POST modulos/incidente/api.php?cd_area=&cd_usuario=&cd_cliente=&cd_filial=&tt_chamado=&ds_chamado=
//        opens an incident for a known user of that client and branch and answers {"cd_chamado": <número>}
// Everything is kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Comum;

namespace SoftdeskServer
{
    public class ServidorSoftdesk : IDisposable
    {
        private readonly ServidorHttp _http;
        private readonly object _trava = new object();
        private readonly Dictionary<string, List<JObject>> _cadastros = new Dictionary<string, List<JObject>>
        {
            { "cliente", new List<JObject>() }, { "filial", new List<JObject>() }, { "usuario", new List<JObject>() }
        };
        private readonly List<Incidente> _incidentes = new List<Incidente>();
        private int _ultimoCodigo;

        public class Incidente
        {
            public long Numero;
            public string Area, Usuario, Cliente, Filial, Titulo, Descricao;
        }

        /// <param name="prefixo">e.g. http://127.0.0.1:8094/</param>
        public ServidorSoftdesk(string prefixo)
        {
            _http = new ServidorHttp(prefixo.EndsWith("/") ? prefixo : prefixo + "/", "application/json; charset=utf-8", Responder,
                ex => new JObject { ["mensagem"] = ex.Message }.ToString(Formatting.None));
        }

        /// <summary>Os incidentes abertos, na ordem de abertura.</summary>
        public List<Incidente> Incidentes
        {
            get { lock (_trava) return _incidentes.ToList(); }
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private int Responder(HttpListenerRequest requisicao, out string resposta)
        {
            var corpo = ServidorHttp.LerCorpo(requisicao);
            JObject json;
            int status;
            lock (_trava)
                status = Processar(requisicao, corpo, out json);
            resposta = json.ToString(Formatting.None);
            return status;
        }

        private int Processar(HttpListenerRequest requisicao, string corpo, out JObject resposta)
        {
            if (string.IsNullOrEmpty(requisicao.Headers["hash_api"]))
                return Falha(401, "hash_api não informado", out resposta);
            var caminho = requisicao.Url.AbsolutePath.TrimEnd('/');
            var consulta = requisicao.QueryString;

            if (caminho.EndsWith("/modulos/incidente/api.php") && requisicao.HttpMethod == "POST")
                return AbrirIncidente(consulta["cd_area"], consulta["cd_usuario"], consulta["cd_cliente"], consulta["cd_filial"], consulta["tt_chamado"], consulta["ds_chamado"], out resposta);

            var recurso = caminho.Substring(caminho.LastIndexOf('/') + 1);
            if (!caminho.Contains("/api.php/") || !_cadastros.ContainsKey(recurso))
                return Falha(404, "Recurso não encontrado", out resposta);
            var registros = _cadastros[recurso];

            if (requisicao.HttpMethod == "GET")
            {
                var achado = registros.FirstOrDefault(r => consulta.AllKeys.Where(k => k != null).All(k => string.Equals((string)r[k], consulta[k], StringComparison.OrdinalIgnoreCase)));
                if (achado == null)
                    return Falha(404, "Registro não encontrado", out resposta);
                resposta = new JObject { ["mensagem"] = "Registro encontrado", ["objeto"] = achado };
                return 200;
            }
            if (requisicao.HttpMethod != "POST")
                return Falha(405, "Método não permitido", out resposta);

            var dados = JObject.Parse(corpo);
            if (recurso != "cliente" && Buscar("cliente", (string)dados["cliente"]?["codigo"]) == null)
                return Falha(400, "Cliente não encontrado", out resposta);
            if (recurso == "usuario")
            {
                if (Buscar("filial", (string)dados["filial"]?["codigo"]) == null)
                    return Falha(400, "Filial não encontrada", out resposta);
                if (string.IsNullOrEmpty((string)dados["login"]) || registros.Any(u => string.Equals((string)u["login"], (string)dados["login"], StringComparison.OrdinalIgnoreCase)))
                    return Falha(400, "Login vazio ou já cadastrado", out resposta);
                if ((string)dados["senha"] != (string)dados["confirmacao_senha"])
                    return Falha(400, "A senha e a confirmação não conferem", out resposta);
            }
            var registro = (JObject)dados.DeepClone();
            registro["codigo"] = (++_ultimoCodigo).ToString();
            registro.Remove("senha");
            registro.Remove("confirmacao_senha");
            if (recurso != "cliente")
                registro["cliente"] = Buscar("cliente", (string)dados["cliente"]["codigo"]).DeepClone();
            if (recurso == "usuario")
                registro["filial"] = Buscar("filial", (string)dados["filial"]["codigo"]).DeepClone();
            registros.Add(registro);
            resposta = new JObject { ["mensagem"] = "Registro incluído", ["objeto"] = registro };
            return 200;
        }

        private int AbrirIncidente(string area, string usuario, string cliente, string filial, string titulo, string descricao, out JObject resposta)
        {
            var cadastrado = Buscar("usuario", usuario);
            if (cadastrado == null)
                return Falha(400, "Usuário não encontrado", out resposta);
            if ((string)cadastrado["cliente"]["codigo"] != cliente || (string)cadastrado["filial"]["codigo"] != filial)
                return Falha(400, "O usuário não pertence ao cliente e à filial informados", out resposta);
            if (string.IsNullOrWhiteSpace(titulo))
                return Falha(400, "Título do chamado não informado", out resposta);
            var incidente = new Incidente { Numero = _incidentes.Count + 1, Area = area, Usuario = usuario, Cliente = cliente, Filial = filial, Titulo = titulo, Descricao = descricao };
            _incidentes.Add(incidente);
            resposta = new JObject { ["cd_chamado"] = incidente.Numero };
            return 200;
        }

        private JObject Buscar(string recurso, string codigo)
        {
            return _cadastros[recurso].FirstOrDefault(r => (string)r["codigo"] == codigo);
        }

        private static int Falha(int status, string mensagem, out JObject resposta)
        {
            resposta = new JObject { ["mensagem"] = mensagem };
            return status;
        }
    }
}
