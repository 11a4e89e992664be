using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    ///  Serviço de aplicação de controle do reparcelamento de uma nota fiscal. Faz a validação de entrada dos parâmetros e chama o serviço de domínio. 
    ///  Controla as transações de banco de dados e chama o serviço de domínio apropriado com os dados validados
    /// </summary>
    public interface IReparcelamentoAppService
    {
        /// <summary>
        /// Método que faz o reparcelamento de uma nota fiscal e gera boletos se configurado
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do usuário logado</param>
        /// <param name="dadosParcelas">Dados com parcelas do reparcelamento</param>
        /// <returns></returns>
        bool Reparcelar(long codigoLocal, dynamic dadosParcelas);
    }
}
