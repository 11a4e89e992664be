/*
 * Plain data holder of totals per ven_id. The three totals and ticketMedio are stored nullable
 * values rather than computed here, while quantidadeVendas reads 0 when unset.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class VendedorVendasDTO {

        public string ven_nome { get; set; }

        public long ven_id { get; set; }

        public decimal? totalAPrazo { get; set; }

        public decimal? totalAVista { get; set; }

        public decimal? totalVendas { get; set; }

        public int quantidadeVendas { get; set; }

        public decimal? ticketMedio { get; set; }

    }

}
