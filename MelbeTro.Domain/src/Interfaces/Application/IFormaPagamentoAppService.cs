using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFormaPagamentoAppService
    {
        /// <summary>
        /// Retorna uma lista de forma de pagamento
        /// </summary>
        IQueryable<FormaPagamentoDTO> Listar(int codigoEmpresa, long? codigoLocal, string filtro = null, bool apenasAtivos = false);

        /// <summary>
        /// Retorna uma lista de forma de pagamento que formas a vista
        /// </summary>
        IQueryable<FormaPagamentoDTO> ListarFormasAVista(int codigoEmpresa, long? codigoLocal, string filtro = null, bool apenasAtivos = false);

        /// <summary>
        /// Lista as condições de pagamento relacionadas a uma forma de pagamento
        /// </summary>
        IQueryable<CondicaoPagamento> ListarCondicaoPgtoRelacionadas(int codigoEmpresa, long codigoFormaPagamento);
        
        /// <summary>
        /// Lista todas as formas de pagamentos ativas
        /// </summary>
        IQueryable<FormaPagamento> ListarAtivos(int codigoEmpresa);

        /// <summary>
        /// Inclui uma forma de pagamento
        /// </summary>
        FormaPagamento Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.FormaPagamento formaPagamento);

        /// <summary>
        /// Editar uma forma de pagamento
        /// </summary>
        FormaPagamento Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.FormaPagamento formaPagamento);

        /// <summary>
        /// Excluir uma forma de pagamento
        /// </summary>
        bool Excluir(long codigoFormaPagamento);

        IEnumerable<FormaPagamento> BuscarFormaPagamento(string descricaoPagamento);

        /// <summary>
        /// Changes only the active status of one payment method.
        /// </summary>
        FormaPagamento EditarStatus(int codigoEmpresa, long codigoFormaPagamento, bool statusForma);

        /// <summary>
        /// Returns the payment type as an integer code.
        /// </summary>
        int RetornaTipoPagamento(int codigoEmpresa, long idFormaPagamento);

        FormaPagamento RetornaFormaPagamentoAntecipacao(int codigoEmpresa);
        
        /// <summary>
        /// Web point-of-sale listing; idPessoa optionally narrows it to one person.
        /// </summary>
        IQueryable<FormaPagamentoDTO> ListarFormaPdvWeb(int codigoEmpresa, long? codigoLocal, string filtro = null, long? idPessoa = null);
						 
    }
}
