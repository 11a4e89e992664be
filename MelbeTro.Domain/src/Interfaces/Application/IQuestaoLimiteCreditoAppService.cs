/*
 * Contract for credit-limit questions: fetch, list per company, add, edit, delete, and manage
 * their order. Incluir and Editar take a dynamic payload plus the company id.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IQuestaoLimiteCreditoAppService
    {
        QuestaoLimiteCredito Buscar(long codigoQuestao);

        IQueryable<QuestaoLimiteCredito> Listar(long codigoEmpresa);

        IQueryable<QuestionarioLimiteCreditoDTO> ListarTodas(int codigoEmpresa, string filtro = null);

        QuestaoLimiteCredito Incluir(dynamic qlc, int emp_id);

        QuestaoLimiteCredito Editar(dynamic qlc, int emp_id);

        void Excluir(int codigoEmpresa, long codigoQuestao);

        int BuscaRegistrosOrdem(long idQuestao, int ordem, long CodigoEmpresa);

        /// <summary>
        /// Takes the target position as novaOrdem and reports the outcome as a boolean.
        /// </summary>
        bool AlterarOrdemRegistros(long codigoEmpresa, long codigoQuestao, long novaOrdem);
    }
}
