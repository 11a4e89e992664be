/*
 * Card acquirer codes 1 to 22 with no gaps. Each value is explicit, so reordering or inserting
 * members does not shift the codes already in use.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum AdquirenteCartaoEnum
    {
        itau = 1,
        bradesco = 2,
        rede = 3,
        visa = 4,
        sorocred = 5,
        hipercard = 6,
        policard = 7,
        brasilcard = 8,
        portalcard = 9,
        softnex = 10,
        getnet = 11,
        maxicred = 12,
        cabal = 13,
        usecred = 14,
        somacard = 15,
        sqcf = 16,
        sicredi = 17,
        bin = 18,
        stone = 19,
        wayup = 20,
        safra = 21,
        sipag = 22
    }
}
