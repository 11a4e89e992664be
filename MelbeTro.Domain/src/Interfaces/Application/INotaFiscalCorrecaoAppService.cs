/*
 * Declares listing NotaFiscal correction records by chaveNfe or, with paging and ordering, by
 * local, plus a count by local and filtro.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalCorrecaoAppService
    {

        List<ListaCorrecaoNotaFiscalDTO> ListarCorrecao(string chaveNfe);
        IQueryable<CorrecaoNotaFiscalDTO> ListarCartasCorrecaoNotas(long codigoLocal, int? pagina = null, int? nroRegistros = null, string ordem = null, string filtro = null);
        int TotalRegistros(int codigoLocal, string filtro = null);
    }
}
