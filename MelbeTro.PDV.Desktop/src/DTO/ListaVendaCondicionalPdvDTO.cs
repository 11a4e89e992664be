/*
 * Extends the VendaCondicional entity with display fields and a Cliente reference.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and usable only inside its own
    /// assembly.
    /// </summary>
    class ListaVendaCondicionalPdvDTO : VendaCondicional
    {
        public string pes_nome { get; set; }
        public decimal valorTotal { get; set; }
        public int quantidadeItens { get; set; }
        public long? pes_id { get; set; }
        public string ven_nome { get; set; }
        /// <summary>
        /// A reference that stays null until assigned.
        /// </summary>
        public Cliente cliente { get; set; }
    }
}
