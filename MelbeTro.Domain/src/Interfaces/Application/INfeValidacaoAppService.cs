/*
 * Declares validating an NFe object into a list of RetornoErroNfeCategoriaDTO.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.NFe;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INfeValidacaoAppService
    {
        List<RetornoErroNfeCategoriaDTO> validaNfe(NFe notaFiscal);
    }
}
