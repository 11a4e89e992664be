/*
 * Queues one pending request for later sending: url, method and body. It also records the entity
 * name, key value and id field the request concerns, the last API error, the send status, the
 * attempt count and the blocking and support flags.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("SincronizacaoDadosPendentes")]
    public class SincronizacaoDadosPendentes
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public bool bloquearsincronizacao { get; set; }
        public string campoid { get; set; }
        public string conteudo { get; set; }
        public DateTime? datainclusao { get; set; }
        public string entidade { get; set; }
        public string erroapi { get; set; }
        public string metodo { get; set; }
        public int numeroTentativasEnvio { get; set; }
        /// <summary>
        /// An int column. eStatusEnvio maps Pendente to 0 and Enviado to 1, and the constructor
        /// default here is 0.
        /// </summary>
        public int statusEnvio { get; set; }
        public bool ticketSuporteAberto { get; set; }
        public string url { get; set; }
        public long valorentidadepk { get; set; }

        public SincronizacaoDadosPendentes()
        {
        }

        public SincronizacaoDadosPendentes(string url, string metodo, string conteudo, string entidade = null, long valorentidadepk = 0, string campoid = null, string erroapi = null, bool bloquearsincronizacao = false, bool ticketSuporteAberto = false, int statusEnvio = 0, int numeroTentativasEnvio = 0)
        {
            this.url = url;
            this.metodo = metodo;
            this.conteudo = conteudo;
            this.entidade = entidade;
            this.valorentidadepk = valorentidadepk;
            this.campoid = campoid;
            this.erroapi = erroapi;
            this.bloquearsincronizacao = bloquearsincronizacao;
            this.ticketSuporteAberto = ticketSuporteAberto;
            this.statusEnvio = statusEnvio;
            this.numeroTentativasEnvio = numeroTentativasEnvio;
            // Stamped with local time only here. Objects made with the parameterless constructor
            // keep a null inclusion date.
            this.datainclusao = DateTime.Now;
        }
    }
}
