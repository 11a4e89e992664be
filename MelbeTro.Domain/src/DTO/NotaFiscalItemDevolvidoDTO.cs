/*
 * Pairs an item id with its quantity and returned quantity. Nothing here stops the second from
 * exceeding the first.
 */
using MelbeTro.Domain.Entities;
namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalItemDevolvidoDTO
    {
        public long nfi_id { get; set; }
        public decimal nfi_qtde { get; set; }
        public decimal nfi_qtde_devolvida { get; set; }
        
    }
}
