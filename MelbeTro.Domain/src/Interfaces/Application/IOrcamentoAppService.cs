/*
 * Declares budget operations. Return types are written as DTO.OrcamentoDTO or Entities.Orcamento
 * to pick the intended type. The unqualified Orcamento parameter resolves through the imported DTO
 * namespaces.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOrcamentoAppService
    {
        /// <summary>
        /// Here pagina, nroRegistros and ordem are required, unlike the trailing optional filters.
        /// </summary>
        IQueryable<DTO.OrcamentoDTO> ListarOrcamento(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal,
                                                    int pagina, int nroRegistros, string ordem, string status = null, string ativoPedido = null, string filtro = null);

        IEnumerable<DTO.OrcamentoDTO> OrcamentoDTO(long emp_id, long orc_id);

        Entities.Orcamento IncluirOrcamento(int codigoEmpresa, long codigoLocal, Orcamento orcamento);

        /// <summary>
        /// Editing takes no location code, unlike inclusion.
        /// </summary>
        Entities.Orcamento EditarOrcamento(int codigoEmpresa, Orcamento orcamento);

        void CancelarOrcamento(long codigoVendedor);

        /// <summary>
        /// The two CRM methods both take optional date bounds that default to null.
        /// </summary>
        DTO.ClienteCRM.OrcamentoDTO RetornaDadosOrcamentoCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null);

        List<ListaOrcamentoCrmDTO> ListaOrcamentoCrmDTO(long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null);
    }
}
