/*
 * Quote payment terms: ipVista at 0 and ipPrazo at 1.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum TipoPagamentoOrcamento
    {
        ipVista = 0,
        ipPrazo = 1
    }
}
