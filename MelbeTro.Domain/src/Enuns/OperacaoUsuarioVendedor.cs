using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// How the salesperson's screen gives the login user (vendedor.usuario.operacao): an existing user picked, or a
    /// new one by e-mail; any other value leaves the salesperson without a user.
    /// </summary>
    public enum OperacaoUsuarioVendedor
    {
        [Description("Usuário Selecionado")]
        UsuarioSelecionado = 1,

        [Description("Novo Usuário")]
        UsuarioNovoSincronizado = 2
    }
}
