/*
 * Extends the PreVendaItem entity with the strings pro_ean, prg_ean and modalidade, all null until
 * set.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPreVendaItemDTO : PreVendaItem
    {
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        public string modalidade { get; set; }
    }
}
