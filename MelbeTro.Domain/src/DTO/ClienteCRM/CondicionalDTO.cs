/*
 * Summary of a customer's condicional sales. Every field is nullable, so null means no value
 * rather than zero.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class CondicionalDTO
    {
        public decimal? Percentual_Vendas_Condicionais { get; set; }
	    public int? Qtde_Condicionais { get; set; }
	    public decimal? Vlr_Total_Condicionais { get; set; }
	    public int? Qtde_Condicionais_Abertos { get; set; }
    }
}
