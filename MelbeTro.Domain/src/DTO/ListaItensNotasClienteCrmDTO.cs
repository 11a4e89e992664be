/*
 * An item row linked by ntf_id. nfi_valordesconto and nfi_valorfrete may be null, while
 * nfi_valortotalitem always holds a decimal, 0 by default.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaItensNotasClienteCrmDTO
    {
        public long ntf_id { get; set; }
        public long nfi_id { get; set; }
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal nfi_valortotalitem { get; set; }
        public string pro_descricao { get; set; }
    }
}
