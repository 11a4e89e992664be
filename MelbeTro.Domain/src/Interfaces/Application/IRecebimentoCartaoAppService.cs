using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    ///  Serviço de aplicação de controle de taxas do faturamento para as receitas receitas. Faz a validação de entrada dos parâmetros e chama o serviço de domínio. 
    ///  Controla as transações de banco de dados e chama o serviço de domínio apropriado com os dados validados
    /// </summary>
    public interface IRecebimentoCartaoAppService
    {
        /// <summary>
        /// Método que atualiza o recebimento da parcela de um pedido de venda
        /// </summary>
        /// <param name="est_id">Identificador do Local de trabalho do usuário logado no sistema</param>
        /// <param name="pacote">Pacote de dados que será atualizado na parcela</param>
        void RecebimentoParcelasCartao(long codigoLocal, FormasPgto pagto, List<ParcelasQuitadas> listParcelas);

        /// <summary>
        /// Retorna uma lista de recebimentoCartoes por estabelecimento
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do usuário logado</param>
        /// <param name="apenasAtivos">Se true carrega apenas os recebimentoCartoes ativos</param>
        IQueryable<RecebimentoCartaoDTO> Listar(long codigoLocal, bool apenasAtivos = true);

        /// <summary>
        /// Retorna uma lista de recebimentoCartoes ativos paginados conforme o filtro e ordem desejado 
        /// </summary>
        /// <param name="codigoLocal"></param>
        /// <param name="Filtro"></param>
        /// <param name="ordem"></param>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <returns></returns>
        IQueryable<RecebimentoCartaoDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool apenasAtivos = true);

        /// <summary>
        /// Retorno total de recebimentoCartoes para a consulta com o filtro informado (total para paginação)
        /// </summary>
        /// <param name="codigoLocal">Identificador do local de trabalho do usuário logado</param>
        /// <param name="filtro">Filtro a ser aplicado</param>
        /// <returns></returns>
        int TotalRegistros(long codigoLocal, string filtro = null);

        /// <summary>
        /// Busca um recebimentoCartão no banco de dados
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do usuário logado</param>
        /// <param name="recebimentoCartaoId">Id do recebimentoCartao que deverá ser retornado</param>
        /// <returns></returns>
        RecebimentoCartao Buscar(long codigoLocal, long recebimentoCartaoId);

        /// <summary>
        /// Incluir um novo recebimentoCartão
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento onde se encontra cadastrada a taxa.</param>
        /// <param name="dados">Dados do recebimentoCartao</param>
        /// <returns></returns>
        RecebimentoCartao Incluir(long codigoLocal, RecebimentoCartao dados);

        /// <summary>
        /// Editar um recebimentoCartão
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do localizado do usuário logado.</param>
        /// <param name="dados">Dados do recebimentoCartao</param>
        /// <returns></returns>
        RecebimentoCartao Editar(long codigoLocal, RecebimentoCartao dados);

        /// <summary>
        /// Exclui um recebimentoCartão do banco de dados
        /// </summary>
        /// <param name="codigoLocal">Estabelecimento do recebimentoCartao</param>
        /// <param name="recebimentoCartaoId">id do recebimentoCartao que deverá ser excluido</param>
        /// <returns></returns>
        bool Excluir(long codigoLocal, long recebimentoCartaoId);

        /// <summary>
        /// Exclui um recebimentoCartão do banco de dados a partir de uma nota fiscal
        /// </summary>
        /// <param name="codigoNotaFiscal">id do recebimentoCartao que deverá ser excluido</param>
        /// <returns></returns>
        void ExcluirPorNota(long codigoNotaFiscal);

        /// <summary>
        /// Card totals grouped by brand for one cash control session of a location.
        /// </summary>
        List<ResumoBandeiraCartaoDTO> ListaResumoMovimentoCartao(long codigoLocalId, long controleCaixaId);
    }
}
