/*
 * Declares seller operations scoped by company and local. These are lookups by id, CPF or code,
 * full and summary listings with filter, sort and paging, and include, edit, delete and
 * deactivate. The contract also returns users not yet linked to a seller, the seller tied to a
 * user, sales per seller and a record count.
 */
using MelbeTro.Domain.DTO;
using api = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVendedorAppService
    {
        Vendedor RetornaVendedor(long codigoLocal, long vendedorId);
        IQueryable<VendedorDTO> Listar(int codigoEmpresa, long codigoLocal, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? vendedorAtivo = null );
        VendedorDTO ListarVendedorCpf(int codigoEmpresa, string cpf);
        VendedorDTO ListarVendedorCodigo(int codigoEmpresa, long codigoVendedor);
        Vendedor Incluir(int codigoEmpresa, long codigoLocal, api.Vendedor vendedor);
        Vendedor Editar(int codigoEmpresa, long codigoLocal, api.Vendedor vendedor);
        void Excluir(long codigoVendedor);
        void Inativar(long codigoVendedor);

        /// <summary>
        /// ListarVendedor and ListarVendedoresAtivos share one signature returning summary DTOs;
        /// only the method name tells them apart.
        /// </summary>
        IQueryable<VendedorResumidoDTO> ListarVendedor(int codigoEmpresa, long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
        IQueryable<VendedorResumidoDTO> ListarVendedoresAtivos(int codigoEmpresa, long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);

        /// <summary>
        /// When codigoVendedor is omitted, it is passed as null.
        /// </summary>
        IQueryable<Usuario> ListarUsuariosNaoVinculadosVendedor(long codigoLocal, long? codigoVendedor = null);

        VendedorUsuarioDTO RetornaVendedorUsuarioLogado(long codigoLocal, long usuarioId);
        /// <summary>
        /// Returns a string rather than a typed result, with an optional period and seller.
        /// </summary>
        string ListarVendasPorVendedor(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, long? idVendedor = null);
        int TotalRegistros(int codigoEmpresa, long codigoLocal, string filtro = null, string filtroAdicional = null);
    }
}
