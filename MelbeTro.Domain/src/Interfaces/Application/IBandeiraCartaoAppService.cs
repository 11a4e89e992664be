/*
 * Card brand listings per location, paged or not, plus a count and logo bytes.
 */
using MelbeTro.Domain.Entities;
using System.Linq;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBandeiraCartaoAppService
    {
        /// <summary>
        /// A call with only codigoLocal binds to the paged overload below, since this one needs
        /// filtro; a bool third argument binds here.
        /// </summary>
        IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro, bool apenasAtivos = true);
        IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true);
        int TotalRegistros(long codigoLocal, string filtro = null, bool apenasAtivos = true);
        byte[] RetornaLogo(int bandeiraCartaoId);
    }
}
