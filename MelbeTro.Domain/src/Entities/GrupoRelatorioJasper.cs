using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo que o relatório esta acoplado, em qual menu pasta ele fica seja "financeiro" "contas a pagar".
    /// </summary>
    [DataContract]
    public class GrupoRelatorioJasper
    {
        #region Propriedades

        /// <summary>
        /// ID Gerado Automaticamente.
        /// </summary>

        [DataMember]
        public int grj_id { get; set; }

        /// <summary>
        /// Descrição do Grupo Jasper.
        /// </summary>

        [DataMember]
        public string grj_descricao { get; private set; }

        #endregion

        #region Construtores

        protected GrupoRelatorioJasper()
        {
            /* Construtor padrão usado pelo Entity Framework */
        }

        /// <summary>
        /// grj_id is not set here; only the description is required.
        /// </summary>
        public GrupoRelatorioJasper(string nomeGrupoRelatorio)
        {
            SetGrj_nomeGrupoRelatorio(nomeGrupoRelatorio);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// The description goes through Guard.ParaNullOuEmBranco before it is stored.
        /// </summary>
        public void SetGrj_nomeGrupoRelatorio(string nomeGrupoRelatorio)
        {
            Guard.ParaNullOuEmBranco(nomeGrupoRelatorio, "O nome do grupo do relatorio deve ser informado!");
            grj_descricao = nomeGrupoRelatorio;
        }

        #endregion
    }
}
