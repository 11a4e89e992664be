/*
 * Price update modes numbered 0 to 4 by declaration order, so reordering the members changes their
 * values.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoAtualizacaoPreco
    {
        FixarPreco,
        AumentarPrecoEmValor,
        AumentarPrecoEmPercentual,
        DiminuirPrecoEmValor,
        DiminuirPrecoEmPercentual

    }
}
