using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// Plans that a location can contract and the validity period of a location's plan.
    /// </summary>
    public interface IPlanoAppService
    {
        /// <summary>
        /// Metodo que traz os planos disponíveis para contratação via APP
        /// </summary>
        /// <returns></returns>
        IEnumerable<PlanoDTO> ListarPlanosAtivos();

        /// <summary>
        /// Metodo que retorna o plano referente ao codigo informado no parâmetro
        /// </summary>
        /// <param name="codigoPlano">Id do plano</param>
        /// <returns></returns>
        Plano RetornaPlano(int codigoPlano);

        /// <summary>
        /// Metodo que retorna um plano, informando o usuario e o plano. Se o usuario alterou o plano dele atravéz do APP
        /// </summary>
        /// <param name="codigoPlano">Id do plano</param>
        /// <param name="codigoUsuario">Id do cadastro do usuario</param>
        /// <returns></returns>
        Plano PlanoLocalUsuario(long codigoPlano, long codigoUsuario);

        /// <summary>
        /// Items included in a plan, looked up by the int plan code.
        /// </summary>
        List<PlanoItemPlano> ListaItensPlano(int codigoPlano);

        /// <summary>
        /// Plan data for a location as used by the point of sale, keyed only by the location.
        /// </summary>
        LocalPlanoUsuarioDTO PlanoLocalUsuarioPDV(long codigoLocal);

        /// <summary>
        /// Metodo que altera a data de validade encerrando 10 dias a partir da data/hora atual
        /// </summary>
        /// <returns></returns>
        LocalPlano AlteraDataValidadePlano(long codigoLocal);
    }
}
