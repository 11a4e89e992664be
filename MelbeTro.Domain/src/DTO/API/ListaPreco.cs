namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Preço do produto numa lista de preço; sem lpi_id o item é incluído na lista.
    /// </summary>
    public class ListaPreco
    {
        public long? lpi_id { get; set; }
        public long ltp_id { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal? lpi_perccomissao { get; set; }
        public bool lpi_naocalculacomissao { get; set; }
    }
}
