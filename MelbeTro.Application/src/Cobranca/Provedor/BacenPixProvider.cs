/*
 * Builds the Pix charge body that is sent to the bank, taking amount and payer message from the
 * command and the Pix key from the bank settings, with a fixed expiration.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;
using MelbeTro.Domain.Enuns.Cobranca;
using MelbeTro.Domain.Interfaces.Application.Cobranca;

namespace MelbeTro.Application.Cobranca.Provedor
{
    /// <summary>
    /// Builds the charge body from the command and the configured Pix key.
    /// </summary>
    public class BacenPixProvider : IPixProvider
    {
        /// <summary>
        /// If the settings have no PixConfig, chave is left null.
        /// </summary>
        public CobrancaPix GerarCobrancaPix(CobrancaPixCommand cob, BancoServicoConfig configBanco)
        {
            // The modality lets the payer change the original amount to any value.
            return new CobrancaPix()
            {
                valor = new Valor()
                {
                    original = cob.Valor,
                    modalidadeAlteracao = (int)ModalidadeAlteracaoValor.PermiteQualquerValor
                },
                calendario = new Calendario()
                {
                    expiracao = 50000
                },
                chave = configBanco.PixConfig?.ChavePix,
                solicitacaoPagador = cob.Descricao
            };
        }
    }
}
