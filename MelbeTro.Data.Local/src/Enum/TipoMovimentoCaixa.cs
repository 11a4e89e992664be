/*
 * Cash movement directions. Every alias equals either Entrada (1) or Saida (2).
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum TipoMovimentoCaixa
    {
        Entrada = 1,
        Saida = 2,
        Credito = Entrada,
        Crédito = Entrada,
        Debito = Saida,
        Crediario = Entrada,
        SUPRIMENTO = Entrada,
        SANGRIA = Saida
    }
}
