/*
 * Single nullable total of overdue installment value for a customer.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class TotalParcelasEmAtrasoDTO
    {
	    public decimal? Vlr_ParcelasEmAtraso { get; set; }
    }
}
