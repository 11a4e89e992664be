using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    ///  Serviço de aplicação de controle de taxas do faturamento para as receitas receitas. Faz a validação de entrada dos parâmetros e chama o serviço de domínio. 
    ///  Controla as transações de banco de dados e chama o serviço de domínio apropriado com os dados validados
    /// </summary>
    public interface ITaxasBandeirasFaturamentoAppService
    {
        /// <summary>
        /// Retorna uma lista de taxabandeirafaturamentos por estabelecimento
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do usuário logado</param>
        /// <param name="apenasAtivos">Se true carrega apenas os taxabandeirafaturamentos ativos</param>
        IQueryable<TaxasBandeirasFaturamentoDTO> Listar(long codigoLocal, bool apenasAtivos = true);

        /// <summary>
        /// Retorna uma lista de taxabandeirafaturamentos ativos paginados conforme o filtro e ordem desejado 
        /// </summary>
        /// <param name="codigoLocal"></param>
        /// <param name="Filtro"></param>
        /// <param name="ordem"></param>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <returns></returns>
        IQueryable<TaxasBandeirasFaturamentoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true);

        /// <summary>
        /// Retorno total de taxabandeirafaturamentos para a consulta com o filtro informado (total para paginação)
        /// </summary>
        /// <param name="codigoLocal">Identificador do local de trabalho do usuário logado</param>
        /// <param name="filtro">Filtro a ser aplicado</param>
        /// <returns></returns>
        int TotalRegistros(long codigoLocal, string filtro = null);

        /// <summary>
        /// Busca um taxabandeirafaturamento no banco de dados
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do usuário logado</param>
        /// <param name="taxabandeirafaturamentoId">Id do taxabandeirafaturamento que deverá ser retornado</param>
        /// <returns></returns>
        TaxasBandeirasFaturamento Buscar(long codigoLocal, long taxabandeirafaturamentoId);

        /// <summary>
        /// Incluir um novo taxabandeirafaturamento
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento onde se encontra cadastrada a taxa.</param>
        /// <param name="dados">Dados do taxabandeirafaturamento</param>
        /// <returns></returns>
        TaxasBandeirasFaturamento Incluir(long codigoLocal, TaxasBandeirasFaturamento dados);

        /// <summary>
        /// Editar um taxabandeirafaturamento
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do localizado do usuário logado.</param>
        /// <param name="dados">Dados do taxabandeirafaturamento</param>
        /// <returns></returns>
        TaxasBandeirasFaturamento Editar(long codigoLocal, TaxasBandeirasFaturamento dados);

        /// <summary>
        /// Exclui um taxabandeirafaturamento do banco de dados
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do taxabandeirafaturamento</param>
        /// <param name="taxabandeirafaturamentoId">id do taxabandeirafaturamento que deverá ser excluido</param>
        /// <returns></returns>
        bool Excluir(long codigoLocal, long taxabandeirafaturamentoId);
    }
}
