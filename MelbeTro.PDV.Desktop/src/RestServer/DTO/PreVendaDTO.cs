/*
 * A whole pre-sale as one object: the user, the date, payment method and condition, and the
 * customer. It also holds the item lines, the optional total discount and total value, and the
 * pre-sale number as text.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class PreVendaDTO
    {
        public UsuarioDTO usuario { get; set; }
        public DateTime data { get; set; }
        public FormaPagamentoDTO formaPagamento { get; set; }
        public CondicaoPagamentoDTO condicaoPagamento { get; set; }
        public ClienteDTO cliente { get; set; }
        public List<PreVendaItemDTO> itens { get; set; }
        public decimal? valorDesconto { get; set; }
        public decimal? valorTotal { get; set; }
        public string numeroPreVenda { get; set; }
    }
}
