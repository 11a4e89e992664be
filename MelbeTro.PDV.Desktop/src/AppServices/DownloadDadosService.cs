using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Baixa do ERP os registros de uma entidade (rota &lt;Entidade&gt;/DownloadDados da empresa e loja deste PDV,
    /// desde a data informada) e grava cada um no banco local, na transação do BancoDados recebido.
    /// </summary>
    public class DownloadDadosService
    {
        private readonly BancoDados _bancoDados;

        public DownloadDadosService(BancoDados bancoDados)
        {
            _bancoDados = bancoDados;
        }

        public List<T> Download<T>(DateTime? dataSincro = null) where T : new()
        {
            var url = Program.ApiMelbeTro + typeof(T).Name + "/DownloadDados?codigoEmpresa=" + Program.CodigoEmpresa + "&codigoLocal=" + Program.CodigoLocal;
            if (dataSincro.HasValue)
                url += "&dataSincro=" + dataSincro.Value.ToString("yyyy-MM-dd HH:mm:ss");

            var retorno = new Http().Get(url, true);
            if (retorno.Item1 != HttpStatusCode.OK)
                throw new Exception("Download de " + typeof(T).Name + ": a API respondeu " + (int)retorno.Item1 + " " + retorno.Item2);

            // The ERP's download DTOs have nullable fields where the local entities don't: a null keeps the local default.
            var leitor = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var dados = JObject.Parse(retorno.Item2)["dados"]?.ToObject<List<T>>(leitor) ?? new List<T>();

            var repositorio = new RepositorioBase<T>(_bancoDados);
            foreach (var registro in dados)
                repositorio.IncluirOuEditar(registro);

            return dados;
        }

        public Task<List<T>> DownloadAtualizacaoDados<T>(DateTime? dataSincro) where T : new()
        {
            return Task.FromResult(Download<T>(dataSincro));
        }
    }
}
