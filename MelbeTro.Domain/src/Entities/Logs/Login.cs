using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.Logs
{
    //Contexto criado para gravar o Login do Usuário
    public class Login : MongoEntityLogBase
    {
        public string Email { get; set; }

        //CRIADO PARA CONFIRMAR SE O USUÁRIO ENTROU OU SAIU DO SISTEMA
        public OperacaoLog Operacao { get; set; }
    }
}
