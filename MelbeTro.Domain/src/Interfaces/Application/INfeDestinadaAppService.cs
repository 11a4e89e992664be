/*
 * Declares listing, counting, manifesting and storing the NfeDestinada records of a local.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INfeDestinadaAppService
    {
        /// <summary>
        /// dataEmissao and dataMaxEmissao are separate optional dates, and the other filters
        /// default to null.
        /// </summary>
        IQueryable<NfeDestinada> Listar(long codigoLocal, string filtro = null, DateTime? dataEmissao = null, DateTime? dataMaxEmissao = null, string tipoNf = null, string situacaoNf = null);
        
        TotalNFeDestinadaDTO QuantidadeNotas(long codigoLocal);

        object Manifestar(long codigoLocal, MelbeTro.Domain.Enuns.TipoManifesto tipoManifesto, string chaveNFe, string justificativa);

        /// <summary>
        /// Takes a parsed nfeProc object rather than raw XML.
        /// </summary>
        NfeDestinada IncluirNotaDestinada(long codigoLocal, MelbeTro.Domain.Entities.NFe.nfeProc _nfe);
    }
}
