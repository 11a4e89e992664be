using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// DTO de ContaGerencialDTO
    /// </summary>
    public class ContaGerencialDTO
    {
        /// <summary>
        /// Starts the configuration list empty, so callers can iterate it without a null check.
        /// </summary>
        public ContaGerencialDTO()
        {
            conta = new List<ContaGerencialConfiguracaoDTO>();
        }

        /// <summary>
        /// Propriedade Id (PK) da ContaGerencial (ctg_id) (PK) (table:contasgerenciais, column:ctg_id)
        /// </summary>
        public long ctg_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da Empresa (emp_id) (PK) (table:contasgerenciais, column:emp_id)
        /// </summary>
        public int emp_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da Conta corrente (ctc_id) (PK) (table:contasgerenciais, column:ctc_id)
        /// </summary>
        public long ctc_id { get; set; }

        /// <summary>
        /// Propriedade descrição da conta corrente
        /// </summary>
        public string ctc_descricao { get; set; }

        /// <summary>
        /// Propriedade descrição resumida da ContaGerencial (table:contasgerenciais, column:ctg_descricaoresumida)
        /// </summary>
        public string ctg_descricaoResumida { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da ContaGerencial (dre_id) (PK) (table:contasgerenciais, column:dre_id)
        /// </summary>
        public long? dre_id { get; set; }

        /// <summary>
        /// Propriedade descrição do dre
        /// </summary>
        public string dre_descricao { get; set; }

        /// <summary>
        /// Propriedade código estruturado do dre
        /// </summary>
        public string dre_codigoestruturado { get; set; }

        /// <summary>
        /// Propriedade descrição da ContaGerencial (table:contasgerenciais, column:ctg_descricao)
        /// </summary>
        public string ctg_descricao { get; set; }

        /// <summary>
        /// Propriedade observações da ContaGerencial (table:contasgerenciais, column: ctg_observacoes)
        /// </summary>
        public string ctg_observacoes { get; set; }

        /// <summary>
        /// Propriedade ativo da ContaGerencial (table:contasgerenciais, column: ctg_ativo)
        /// </summary>
        public bool ctg_ativo { get; set; }

        /// <summary>
        /// Configurations for this account; it may be replaced with null after construction.
        /// </summary>
        public List<ContaGerencialConfiguracaoDTO> conta { get; set; }
    }
}
