/*
 * ses_ record under an aes_id, plus Qtde and msgnaopodeexcluir values that sit beside the stored
 * columns.
 */
namespace MelbeTro.Domain.DTO
{
    public class SetorEstoqueDTO
    {
        public long ses_id { get; set; }
        public long aes_id { get; set; }
        public string ses_descricao { get; set; }
        public bool ses_ativo { get; set; }
        public int Qtde { get; set; }
        public string msgnaopodeexcluir { get; set; }
    }
}
