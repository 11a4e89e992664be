/*
 * Declares listing, counting, creating, editing and deleting MetaVenda records scoped by company
 * and local.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IMetasVendasAppService
    {
        IQueryable<ListarMetasDTO> ListarMetas(int codigoEmpresa, long codigoLocal, long? codigoVendedor, DateTime? dataInicial = null);

        IQueryable<ListarMetasDTO> ListarMetasVendedor(int codigoEmpresa, long codigoLocal, long? codigoMeta, DateTime? dataInicial = null);

        /// <summary>
        /// Unlike ListarMetas, this also takes dataFinal, and neither date has a default here.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, long codigoLocal, long? codigoVendedor, DateTime? dataInicial, DateTime? dataFinal);

        /// <summary>
        /// Incluir and Editar take a DTO.API.MetaVenda and return the entity; Excluir reports
        /// success as a bool.
        /// </summary>
        MetaVenda Incluir(DTO.API.MetaVenda metas);
        MetaVenda Editar(DTO.API.MetaVenda metas);
        bool Excluir(long codigoMeta);

        IQueryable<ListarMetasDTO> ListarVendedoresMetas(int codigoEmpresa,long codigoLocal, DateTime? dataInicial, DateTime? dataFinal);
        
    }
}
