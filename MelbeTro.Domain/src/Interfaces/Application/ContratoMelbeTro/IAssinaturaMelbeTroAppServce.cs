/*
 * Declares subscription operations: creating a contract for a local, changing the payment method,
 * returning or cancelling the subscription, and handling payment returns.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.CheckoutMelbeTro;
using MelbeTro.Domain.DTO.Pagamento;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Interfaces.Application.ContratoMelbeTro
{
    public interface IAssinaturaMelbeTroAppServce
    {
        global::MelbeTro.Domain.Entities.ContratoMelbeTro CriarAssinatura(long localId, DadosContratoMelbeTroDTO dadosContrato);
        RetornoAssinaturaDTO EditarFormaPagamento(MetodoPagamentoMelbeTro metodoPagamento, CartaoCredito dadosCartao = null);
        RetornoAssinaturaDTO RetornarAssinatura();

        RetornoAssinaturaDTO CancelarAssinatura(string assinaturaId);

        bool RetornoPagamento(RetornoPagamento dadosPagamento);

        /// <summary>
        /// dados is dynamic, so its members are bound at run time and not checked by the compiler.
        /// </summary>
        bool ProcessaRetornoWebHook(dynamic dados);
    }
}
