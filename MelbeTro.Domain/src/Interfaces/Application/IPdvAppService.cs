/*
 * Declares point-of-sale terminal management per location: listing with optional filters, an
 * activation toggle, a cash-register number check, lookups by registro, id or location, creation
 * for standalone or web use, editing and deletion. The entity and the API DTO are both named Pdv,
 * so each is written qualified.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using System.Linq;
using MelbeTro.Domain.DTO.API;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPdvAppService
    {
        /// <summary>
        /// filtro, dataRegistro and codigoUsuario are optional and default to null.
        /// </summary>
        IQueryable<PdvDTO> Listar(long codigoLocal, string filtro = null, string dataRegistro = null, long? codigoUsuario = null);
        bool AtivarInativarPdv(long codigoLocal, long id, bool ativo);
        bool VerificaCaixaExistente(long codigoLocal, int numeroCaixa);
        Entities.Pdv BuscarPorRegistro(long codigoLocal, string registro);
        Entities.Pdv Buscar(long codigoLocal, long id);
        Entities.Pdv Incluir(int codigoEmpresa, long codigoLocal, long idUsuario, DTO.API.Pdv dadosPdv);
        Entities.Pdv Editar(long codigoLocal, DTO.API.Pdv dadosPdv);
        bool Excluir(long codigoLocal, long id);
        bool VerificaConfiguracaoOperacao(int codigoEmpresa);
        /// <summary>
        /// Takes the same arguments as Incluir and returns the same entity type.
        /// </summary>
        Entities.Pdv IncluirPdvWeb(int codigoEmpresa, long codigoLocal, long idUsuario, DTO.API.Pdv dadosPdv);

        Entities.Pdv BuscarPorLocal(long codigoLocal);
    }
}
