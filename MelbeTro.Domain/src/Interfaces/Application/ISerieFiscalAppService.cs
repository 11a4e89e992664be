/*
 * Contract for fiscal series: list per company and local, add and edit from an API DTO, delete by
 * id, look up by document model, and fetch one within a local.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ISerieFiscalAppService
    {
        IQueryable<SerieFiscalDTO> ListarTodas(long codigoEmpresa, long codigoLocal, string filtro = null);

        SerieFiscal Incluir(long codigoLocal, DTO.API.SerieFiscal serie);

        SerieFiscal Editar(long codigoLocal, DTO.API.SerieFiscal serie);

        bool Excluir(long idSerie);

        /// <summary>
        /// Filters by the model code string and by the EmitenteDocumento enum.
        /// </summary>
        IQueryable<SerieFiscal> ListarPorModelo(long codigoEmpresa, long codigoLocal, string codigoModeloDocFiscal, EmitenteDocumento emitenteDocumento);

        SerieFiscal RetornaSerieFiscal(long codigoLocal, long codigoSerieFiscal);
    }
}
