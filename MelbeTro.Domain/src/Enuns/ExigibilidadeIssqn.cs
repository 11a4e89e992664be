using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Exigibilidade do ISSQN
    /// </summary>
    public enum ExigibilidadeIssqn
    {
        /// <summary>
        /// Exigível 
        /// </summary>
        [Description("Exigível")]
        Exigivel = 1,
        /// <summary>
        /// Não Incidência
        /// </summary>
        [Description("Não Incidêcia")]
        NaoIncidencia = 2,
        /// <summary>
        /// Isenção
        /// </summary>
        [Description("Isenção")]
        Isencao = 3,
        /// <summary>
        /// Exportação
        /// </summary>
        [Description("Exportação")]
        Exportacao = 4,
        /// <summary>
        /// Imunidade
        /// </summary>
        [Description("Imunidade")]
        Imunidade = 5,
        /// <summary>
        /// Exigibilidade Suspensa por Decisão Judicial
        /// </summary>
        [Description("Exigibilidade Suspensa por Decisão Judicial")]
        ExigibilidadeSuspensaDecisaoJudicial = 6,
        /// <summary>
        /// Exigibilidade Suspensa por Processo Administrativo
        /// </summary>
        [Description("Exigibilidade Suspensa por Processo Administrativo")]
        ExigibilidadeSuspensaProcessoAdministrativo = 7
    }
}
