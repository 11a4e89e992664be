/*
 * Customer orcamento summary whose total count is decimal? but open count is int?. It shares its
 * simple name with the BuscaGlobal OrcamentoDTO.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class OrcamentoDTO
    {
	    public decimal? Percentual_Vendas_Orcamentos { get; set; }
	    public decimal? Qtde_Orcamentos { get; set; }
	    public decimal? Vlr_Total_Orcamentos { get; set; }
	    public int? Qtde_Orcamentos_Abertos { get; set; }
    }
}
