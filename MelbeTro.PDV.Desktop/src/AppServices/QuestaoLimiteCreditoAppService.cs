/*
 * Loads the QuestaoLimiteCredito rows whose emp_id equals Program.CodigoEmpresa, attaches to each
 * its RespostaLimiteCredito rows matched by qlc_id, and returns the list as one JSON string.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class QuestaoLimiteCreditoAppService
    {

        /// <summary>
        /// Each repository is built with its own new BancoDados instance when the service is
        /// created.
        /// </summary>
        RepositorioBase<MelbeTro.PDV.Desktop.DTO.QuestaoLimiteCreditoDTO> repositorioQuestaoLimiteCredito = new RepositorioBase<MelbeTro.PDV.Desktop.DTO.QuestaoLimiteCreditoDTO>(new BancoDados());
        RepositorioBase<RespostaLimiteCredito> repositorioRespostaLimiteCredito = new RepositorioBase<RespostaLimiteCredito>(new BancoDados());

        public string ListarTodas()
        {

            var questoesLimiteCredito = repositorioQuestaoLimiteCredito.ComandoSql(string.Format("select * from QuestaoLimiteCredito where emp_id = {0}", Program.CodigoEmpresa)).ToList();

            foreach (var item in questoesLimiteCredito)
            {

                // Filled before serializing so each question's JSON carries its answers; with no
                // matching qlc_id the list is empty.
                item.RespostasLimiteCredito = repositorioRespostaLimiteCredito.Consultar<RespostaLimiteCredito>(c => c.qlc_id == item.qlc_id).ToList();
            }

            return JsonConvert.SerializeObject(questoesLimiteCredito);

        }


    }
}
