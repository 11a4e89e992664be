/*
 * Checkout contract request carrying plan, payment and subscription choices plus a card token.
 * Nothing here validates any value.
 */
using MelbeTro.Domain.Enuns;
using System.ComponentModel;

namespace MelbeTro.Domain.DTO.CheckoutMelbeTro
{
    public class DadosContratoMelbeTroDTO
    {
        public int planoId { get; set; }
        public long localPlanoId { get; set; }        
        public MetodoPagamentoMelbeTro formaPagamento { get; set; }
        public DadosTokenCartaoDTO token { get; set; }
        public string emailEnvioCobranca { get; set; }
        public int diaPagamento { get; set; }
        public string codigoSegurancaContrato { get; set; }
        public PeriodoAssinatura periodoAssinatura { get; set; }
        /// <summary>
        /// The DefaultValue attribute is only metadata for serializers and designers; the
        /// initializer is what makes a new instance start with false.
        /// </summary>
        [DefaultValue(false)]
        public bool periodoTeste { get; set; } = false;
    }
}
