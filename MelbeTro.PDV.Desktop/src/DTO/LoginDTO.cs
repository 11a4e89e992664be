/*
 * Result pair of a flag and a message; the parameterless constructor leaves login false and
 * mensagem null, while the other sets both from its arguments.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class LoginDTO
    {
        public bool login { get; set; }
        public string mensagem { get; set; }

        public LoginDTO()
        {
            
        }

        public LoginDTO(bool login, string mensagem)
        {
            this.login = login;
            this.mensagem = mensagem;
        }
    }
}
