/*
 * Wraps a single non-nullable decimal, which reads 0 when unset.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValorProdutoTransferenciaDTO
    {
        public decimal valorProdutoTransferencia { get; set; }
    }
}
