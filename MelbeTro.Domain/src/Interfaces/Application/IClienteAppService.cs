/*
 * Customer service per company: paged listing with a count, credit limits, lookup by code or
 * CPF/CNPJ, contact lists, add, edit, inactivate and delete, and PDV search. Entities.Cliente is
 * qualified because DTO.API.Cliente shares its name.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IClienteAppService
    {
        /// <summary>
        /// Takes the same filters as Listar below, so pass the same values for the count to match
        /// the listed rows.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional=null,  int? clienteAtivo = null, bool gestorWeb = false);
        IQueryable<ListaClienteDTO> Listar(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, string filtroAdicional=null, int? clienteAtivo = null, bool gestorWeb=false);
        ValorTotalDTO LimiteCreditoDisponivel(int codigoEmpresa, long pes_id);
        IQueryable<LimiteCreditoDTO> LimiteCreditoCMR(int codigoEmpresa, long codigoPessoa);
        ClienteDTO ListaCliente(int codigoEmpresa, string cpfCnpj);
        IQueryable<PessoaEmailDTO> ListarEmails(int codigoEmpresa, long codigoCliente);
        IQueryable<PessoaTelefoneDTO> ListarTelefones(int codigoEmpresa, long codigoCliente);
       /// <summary>
       /// Returns an already loaded List, while emails and phones come back as IQueryable.
       /// </summary>
       List<PessoaOutroContatoDTO> ListarOutrosContatos(int codigoEmpresa, long codigoCliente);
        /// <summary>
        /// Takes no company code, unlike the other lookups.
        /// </summary>
        Entities.Cliente Buscar(long codigoPessoaCliente);
        ClienteDTO ListaClienteCodigo(int codigoEmpresa, long codigoCliente);
        /// <summary>
        /// This overload builds the customer from API data and returns a ClientePessoaDTO; the next
        /// one takes a pessoa code and returns the entity.
        /// </summary>
        ClientePessoaDTO Incluir(int codigoEmpresa, DTO.API.Cliente cliente);
        Entities.Cliente Incluir(int codigoEmpresa, long codigoPessoa);
        Entities.Cliente Editar(int codigoEmpresa, DTO.API.Cliente cliente);
        Entities.Cliente inativarCliente(int codigoEmpresa, long clienteId);
        bool Excluir(long codigoCliente);
        IQueryable<ListaClienteDTO> ListarClientePessoaFisica(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
        ClienteCpfDTO RetornaCpfCliente(int codigoEmpresa, long codigoCliente);
        ClientePessoaDTO RetornaCliente(int codigoEmpresa, string cpfCnpj);
        IQueryable<PessoaDTO> ListarClientesAtivos(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
        IQueryable<ClientePDVDTO> PesquisaClientePDV(int codigoEmpresa, string cpfCnpj = null, string nome = null);
        IQueryable<PessoaEnderecoDTO> ListarEnderecos(int codigoEmpresa, long codigoCliente);
    }
}
