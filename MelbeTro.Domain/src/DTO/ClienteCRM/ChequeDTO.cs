/*
 * Per-person cheque summary. The total count is int? while the deposited and returned counts are
 * decimal?, so they do not share one numeric type.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class ChequeDTO
    {
        public long? CodigoPessoa { get; set; }
        public string StatusCheques { get; set; }
        public int? Qtde_Cheques { get; set; }
        public decimal? Qtde_ChequesDepositados { get; set; }
        public decimal? Qtde_ChequesDevolvidos { get; set; }
    }
}
