/*
 * Flat row of pro_ fields plus ltp_id; pro_id, pro_codigo and ltp_id are non-nullable longs, so an
 * unset id reads 0 rather than null.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaProdutosPorListaDePrecoDTO
    {
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public string pro_referencia { get; set; }
        public long ltp_id { get; set; }
        public string pro_ean { get; set; }
        public string pro_codigoetiqueta { get; set; }
    }
}
