/*
 * Declares reading and saving the NFe configuration of a local and querying its certificate;
 * Incluir and Editar both take a DTO.API.LocalConfigNfe.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILocalConfigNfeAppService
    {
        IQueryable<LocalConfigNFe> Listar(long codigoLocal);
        LocalConfigNFe Editar(DTO.API.LocalConfigNfe configLocal);
        LocalConfigNFe Incluir(DTO.API.LocalConfigNfe configLocal);
        /// <summary>
        /// certificado is typed object, so this signature does not fix which forms it accepts.
        /// </summary>
        IEnumerable<LocalConfigEnvioNfeDTO> RetornaValidadeCertificado(object certificado);
        LocalConfigNFeDTO RetornaInformacaoCertificado(long codigoLocal);
        LocalConfigNFe RetornaConfiguracaoNfe(long codigoLocal);
    }
}
