/*
 * Per-person installment summary. Total_Parcelas is a string while the other counts are nullable
 * ints, and CodigoPessoa is required here.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class CrediarioDTO
    {
	    public long CodigoPessoa { get; set; }
	    public int? Total_Parcelas_Atraso { get; set; }
	    public int? Total_Parcelas_Adiantadas { get; set; }
	    public string Total_Parcelas { get; set; }
	    public int? MediaDiasAtraso { get; set; }
    }
}
