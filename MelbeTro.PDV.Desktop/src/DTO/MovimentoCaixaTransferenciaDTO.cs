/*
 * Same shape as MovimentoCaixaDespesasDTO but keyed by ctc_id and ctc_descricao instead of ctg_
 * fields.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class MovimentoCaixaTransferenciaDTO
    {
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public decimal mvx_valormovimento { get; set; }
    }
}
