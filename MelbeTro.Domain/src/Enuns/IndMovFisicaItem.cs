/*
 * Physical movement flag where Sim is 0 and Nao 1, so a default value means yes.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndMovFisicaItem
    {
        Sim = 0,
        Nao = 1,
    }
}
