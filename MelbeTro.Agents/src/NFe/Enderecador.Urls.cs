using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Agents.NFe
{
    /// <summary>
    /// Endereço de um web service da NF-e. Estado e Ambiente nulos valem para todos.
    /// </summary>
    public class EnderecoServico
    {
        public ServicoNFe Servico { get; set; }
        public EstadoIBGE? Estado { get; set; }
        public TipoAmbiente? Ambiente { get; set; }
        public string Url { get; set; }
    }

    public static partial class Enderecador
    {
        /// <summary>
        /// Lê os endereços das configurações (appSettings): "NFe.Url.{ServicoNFe}.{UF}.{1|2}" dá o
        /// endereço de um serviço para uma UF e ambiente ("*" no lugar da UF ou do ambiente vale
        /// para todos); "NFe.UrlBase" dá o de todos os serviços que não têm o seu, base + "/" +
        /// nome do serviço no WSDL (e.g. NFeAutorizacao4).
        /// </summary>
        private static List<EnderecoServico> CarregarUrlsServicos()
        {
            var lista = new List<EnderecoServico>();
            var configuracoes = ConfigurationManager.AppSettings;
            foreach (string chave in configuracoes.AllKeys.Where(k => k.StartsWith("NFe.Url.")))
            {
                var partes = chave.Split('.');
                ServicoNFe servico;
                if (partes.Length != 5 || !Enum.TryParse(partes[2], out servico))
                    continue;
                lista.Add(new EnderecoServico
                {
                    Servico = servico,
                    Estado = partes[3] == "*" ? (EstadoIBGE?)null : (EstadoIBGE)Enum.Parse(typeof(EstadoIBGE), partes[3]),
                    Ambiente = partes[4] == "*" ? (TipoAmbiente?)null : (TipoAmbiente)int.Parse(partes[4]),
                    Url = configuracoes[chave]
                });
            }

            string urlBase = configuracoes["NFe.UrlBase"];
            if (!string.IsNullOrEmpty(urlBase))
                foreach (ServicoNFe servico in Enum.GetValues(typeof(ServicoNFe)))
                    lista.Add(new EnderecoServico { Servico = servico, Url = urlBase.TrimEnd('/') + "/" + NomeServicoWsdl(servico) });
            return lista;
        }

        /// <summary>
        /// Endereço do serviço para a UF e o ambiente; o mais específico vence.
        /// </summary>
        public static string ObterUrlServico(ServicoNFe servico, EstadoIBGE estado, TipoAmbiente ambiente)
        {
            var endereco = ListaEnderecos
                .Where(e => e.Servico == servico && (e.Estado == null || e.Estado == estado) && (e.Ambiente == null || e.Ambiente == ambiente))
                .OrderByDescending(e => (e.Estado != null ? 2 : 0) + (e.Ambiente != null ? 1 : 0))
                .FirstOrDefault();
            if (endereco == null)
                throw new Exception("Endereço do serviço " + servico + " da NF-e para " + estado + " não configurado (appSettings NFe.UrlBase ou NFe.Url." + servico + "." + estado + "." + (int)ambiente + ").");
            return endereco.Url;
        }

        /// <summary>Nome do serviço no WSDL, que é também o fim do seu endereço.</summary>
        public static string NomeServicoWsdl(ServicoNFe servico)
        {
            switch (servico)
            {
                case ServicoNFe.NfeStatusServico: return "NFeStatusServico4";
                case ServicoNFe.NFeAutorizacao: return "NFeAutorizacao4";
                case ServicoNFe.NFeRetAutorizacao: return "NFeRetAutorizacao4";
                case ServicoNFe.NfeConsultaProtocolo: return "NFeConsultaProtocolo4";
                case ServicoNFe.NfeInutilizacao: return "NFeInutilizacao4";
                case ServicoNFe.NFeDistribuicaoDFe: return "NFeDistribuicaoDFe";
                case ServicoNFe.NfeConsultaCadastro: return "CadConsultaCadastro4";
                default: return "NFeRecepcaoEvento4";
            }
        }
    }
}
