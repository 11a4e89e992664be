/*
 * Holds three nullable values; nothing here derives ticketMedio from the other two.
 */
namespace MelbeTro.Domain.DTO
{
	public class TicketMedioDTO
	{
		public decimal? valorTotal { get; set; }
		public int? numeroTransacoes { get; set; }
		public decimal? ticketMedio { get; set; }
	}
}
