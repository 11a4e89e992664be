/*
 * Row pairing a ctg_id and its description with a decimal mvx_valormovimento that reads 0 when
 * unset.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class MovimentoCaixaDespesasDTO
    {
        public long ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public decimal mvx_valormovimento { get; set; }
    }
}
