/*
 * Block movement flag: 0 means the block has data, 1 that it has none.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndMovimento
    {
        BlocoComDados = 0,
        BlocoSemDados = 1,
    }
}
