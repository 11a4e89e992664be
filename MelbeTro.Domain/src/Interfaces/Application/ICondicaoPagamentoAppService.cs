/*
 * Declares CondicaoPagamento operations scoped by codigoEmpresa. Queries return IQueryable.
 * Incluir and Editar take the API.CondicaoPagamento DTO and return the domain entity, and the API
 * alias keeps that DTO apart from the Entities type of the same name.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICondicaoPagamentoAppService
    {
        IQueryable<CondicaoPagamento> Listar(int codigoEmpresa, string filtro = null);
        /// <summary>
        /// This overload adds a nullable forma de pagamento code. For a call such as Listar(1,
        /// null), C# picks the two-parameter overload, because it needs no default filled in.
        /// </summary>
        IQueryable<CondicaoPagamento> Listar(int codigoEmpresa, long? codigoFormaPagamento, string filtro = null);

        IQueryable<Parcelamento> ListarParcelamento(int codigoEmpresa, long codigoCondicaoPagamento);
        IQueryable<FormaPagamento> ListarFormaPagamentoRelacionadas(int codigoEmpresa, long codigoCondicaoPagamento);

        IQueryable<CondicaoPagamento> ListarAtivos(int codigoEmpresa);

        CondicaoPagamento Incluir(int codigoEmpresa, API.CondicaoPagamento condicaoPagamento);
        CondicaoPagamento Editar(int codigoEmpresa, API.CondicaoPagamento condicaoPagamento);
        bool Excluir(long codigoCondicaoPagamento);
        IEnumerable<CondicaoPagamento> BuscarCondicaoPagamento(int codigoEmpresa, string descricaoPagamento);
        bool Inativar(long condicaoPagamentoId);
        IQueryable<CondicaoPagamento> ListarCondicaoPgtoRelacionada(int codigoEmpresa, long? codigoFormaPagamento, string filtro = null);
    }
}
