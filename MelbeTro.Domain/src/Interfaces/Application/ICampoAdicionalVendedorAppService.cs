/*
 * Salesperson additional fields per company: save from dynamic data, list as DTOs, delete by id.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICampoAdicionalVendedorAppService
    {
        bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional);
        IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa);
        bool Excluir(long codigoCampoAdicionalVendedor);
    }
}
