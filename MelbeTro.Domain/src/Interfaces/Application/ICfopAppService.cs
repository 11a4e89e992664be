/*
 * CFOP lookups: by text, by a numeric type range, by return origin and destination states, by type
 * enum, or for a single code.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICfopAppService
    {
        IQueryable<Cfop> ListarTodos(string filtro);
        IQueryable<Cfop> ListarCfopTipo(int tipoCfopIni, int tipoCfopFim);
        IQueryable<Cfop> ListarCFOPDevolucao(string ufDest, string ufOrigem, int tipoOperacao);
        IQueryable<Cfop> ListarPorTipoCfop(Enuns.TipoCfop tipoCfop, string filtro = null);
        Cfop BuscaCfop(string cfop);
    }
}
