/*
 * Maps a status text to the StatusPixCobranca enum.
 */
namespace MelbeTro.Domain.Enuns.Cobranca
{
    public static class StatusPixCobrancaHelper
    {
        public static StatusPixCobranca Parse(string statusBacen)
        {
            switch (statusBacen)
            {
                case "CONCLUIDA":
                    return StatusPixCobranca.Concluida;
                case "REMOVIDA_PELO_USUARIO_RECEBEDOR":
                    return StatusPixCobranca.RemovidaPeloUsuarioRecebedor;
                case "REMOVIDA_PELO_PSP":
                    return StatusPixCobranca.RemovidaPeloPsp;
                // Any other text, including null or a different casing, falls back to Ativa
                // instead of failing; matching is exact and case-sensitive.
                default:
                    return StatusPixCobranca.Ativa;
            }
        }
    }
}
