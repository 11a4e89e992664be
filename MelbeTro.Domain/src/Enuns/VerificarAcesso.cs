/*
 * Two access-check scopes, Empresa as 1 and Local as 2; 0 names neither.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum VerificarAcesso
    {
        [Description("Empresa")]        Empresa   = 1, // Empresa
        [Description("Local")]       Local    = 2, // Local
    }
}
