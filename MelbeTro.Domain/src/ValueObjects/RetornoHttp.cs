using System.Linq;

namespace MelbeTro.Domain.ValueObjects {
    /// <summary>
    /// Página de uma consulta: os registros da página (dados), o total de registros da consulta
    /// e a paginação pedida.
    /// </summary>
    public class RetornoHttp<T> {
        public int paginaAtual { get; set; }
        public int registrosPorPagina { get; set; }
        public int total { get; set; }
        public IQueryable<T> dados { get; set; }
    }
}
