/*
 * Lists the states a Pix charge can take, stored as 0 to 3.
 */
namespace MelbeTro.Domain.Enuns.Cobranca
{
    public enum StatusPixCobranca
    {
        Ativa = 0,
        Concluida = 1,
        RemovidaPeloUsuarioRecebedor = 2,
        RemovidaPeloPsp = 3
    }
}
