/*
 * Extends the PreVenda entity with a nullable ven_id, its ven_nome, and an int quantidadeItens
 * that reads 0 when unset.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPreVendaDTO : PreVenda
    {
        public long? ven_id { get; set; }
        public string ven_nome { get; set; }
        public int quantidadeItens { get; set; }
    }
}
