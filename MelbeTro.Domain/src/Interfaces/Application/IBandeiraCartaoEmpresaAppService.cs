/*
 * Card brands enabled for a location: add, list, find by id or name, edit and delete. Listings
 * return DTOs, while single lookups and writes return the entity.
 */
using MelbeTro.Domain.Entities;
using System.Linq;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBandeiraCartaoEmpresaAppService
    {
        /// <summary>
        /// This Incluir takes a BandeiraCartaoEmpDTO and no location; the later overload takes
        /// codigoLocal and a BandeiraCartaoEmpresaDTO.
        /// </summary>
        BandeiraCartaoEmpresa Incluir(BandeiraCartaoEmpDTO dados);
        /// <summary>
        /// Listar(7, true) binds here, since the next overload's second parameter is a string;
        /// Listar(7, "x") binds to that one.
        /// </summary>
        IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, bool apenasAtivos = true);
        IQueryable<BandeiraCartaoEmpresaDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true);
        IQueryable<ListarBandeiraCartaoEmpresaDTO> ListarAtivos(long codigoLocal);
        /// <summary>
        /// Takes the same filtro and apenasAtivos as the paged Listar, so the count matches its rows.
        /// </summary>
        int TotalRegistros(long codigoLocal, string filtro = null, bool apenasAtivos = true);
        BandeiraCartaoEmpresa Buscar(long codigoLocal, long codigoBandeiraCartaoEmpresa);
        BandeiraCartaoEmpresa BuscarByNome(long codigoLocal, string nomeBandeira);
        BandeiraCartaoEmpresa Incluir(long codigoLocal, BandeiraCartaoEmpresaDTO dados);
        BandeiraCartaoEmpresa Editar(long codigoLocal, BandeiraCartaoEmpresaDTO dados);
        bool Excluir(long codigoLocal, long codigoBandeiraCartaoEmpresa);
    }
}
