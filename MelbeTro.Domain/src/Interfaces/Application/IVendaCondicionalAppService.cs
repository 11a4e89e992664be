/*
 * Declares conditional-sale operations scoped by local. They cover filtered listings and item
 * listings, a period evolution series, and lookups by number or id. Include, edit, delete, status
 * changes, item returns, CRM summaries by customer or product, printing to bytes and open-sale
 * lists are also covered.
 */
using MelbeTro.Domain.DTO;
using api = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using produtoCrm = MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVendaCondicionalAppService
    {
        /// <summary>
        /// Every filter after codigoLocal is optional; dataRetorno is a string, while the period
        /// bounds are nullable DateTime.
        /// </summary>
        IQueryable<VendaCondicionalDTO> Listar(long codigoLocal, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null, string situacao = null, string dataRetorno = null, long? produtoId = null, long? vendedorId = null, string filtroAdicional = null);
        /// <summary>
        /// Uses the same filters as Listar, but the seller code is required rather than the
        /// optional vendedorId, and there is no filtroAdicional.
        /// </summary>
        IQueryable<VendaCondicionalDTO> ListarPorVendedor(long codigoLocal, long codigoVendedor, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null, string situacao = null, string dataRetorno = null, long? produtoId = null);
        IQueryable<VendaCondicionalItemDTO> ListarItens(long codigoLocal, long vendaCondicionalId, bool listarTodos);
        IEnumerable<VendaCondicionalEvolucaoDTO> ListarEvolucaoVendaCondicional(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null);
        VendaCondicional BuscarPorNumero(long codigoLocal, string numeroCondicional);
        VendaCondicional Buscar(long codigoLocal, long IdCondicional);
        VendaCondicional BuscarCondicional(long codigoLocal, long IdCondicional);
        VendaCondicional Incluir(long codigoLocal, api.VendaCondicional condicional);
        VendaCondicional Editar(long codigoLocal, api.VendaCondicional condicional);
        bool Excluir(long codigoLocal, long id);
        bool EditarSituacaoCondicional(long codigoLocal, dynamic dadosVendaCondicional);
        VendaCondicional BuscarPorId(long IdCondicional);
        /// <summary>
        /// Takes a list of API items for the given conditional sale and returns a VendaCondicional
        /// entity.
        /// </summary>
        VendaCondicional DevolucaoCondicional(long codigoLocal, long codigoCondicional
            , List<api.VendaCondicionalItem> itens);
        CondicionalDTO RetornaDadosCondicionais(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null);
        List<produtoCrm.CondicionalDTO> RetornaDadosCondicionaisCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null);
        /// <summary>
        /// Looks up what to print by a hash string rather than by local and id, and returns raw
        /// bytes.
        /// </summary>
        byte[] Imprimir(string hash);
        List<ListaVendaCondicionalCrmDTO> RetornaDadosCondicionaisAberto(long local, long idCliente, DateTime? dataInicial = null, DateTime? dataFinal = null);
        /// <summary>
        /// Takes the target status as a SituacaoVendaCondicional enum, while
        /// EditarSituacaoCondicional takes a dynamic payload and returns a bool.
        /// </summary>
        void EditarStatusCondicional(long codigoLocal, long idCondicional, SituacaoVendaCondicional situacaoCondicional);
    }
}
