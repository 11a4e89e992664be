/*
 * Plain data holder of sales figures. ticketMedio and vendaLiquida are stored values rather than
 * computed here. The nullable fields can be null, while valorTotal and numeroTransacoes read 0
 * when unset.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class TicketMedioDTO {

        public decimal valorTotal { get; set; }

        public int numeroTransacoes { get; set; }

        public decimal? ticketMedio { get; set; }

        public decimal? valorDevolucoes { get; set; }

        public int? quantidadeDevolucoes { get; set; }

        public decimal? vendaLiquida { get; set; }
    }

}
