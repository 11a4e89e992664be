namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// One node of the structured account tree. nivel and podeSelecionar are set by the query, not
    /// read from the table.
    /// </summary>
    public class ContaGerencialEstruturadoCategoriaDTO
    {
        /// <summary>
        /// Propriedade Id (PK) da ContaGerencial (ctg_id) (PK) (table:contasgerenciais, column:ctg_id)
        /// </summary>
        public long? ctg_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da Empresa (emp_id) (PK) (table:contasgerenciais, column:emp_id)
        /// </summary>
        public int emp_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da Conta corrente (ctc_id) (PK) (table:contasgerenciais, column:ctc_id)
        /// </summary>
        public long ctc_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da ContaGerencial (dre_id) (PK) (table:contasgerenciais, column:dre_id)
        /// </summary>
        public long? dre_id { get; set; }

        /// <summary>
        /// Propriedade descrição da ContaGerencial (table:contasgerenciais, column:ctg_descricao)
        /// </summary>
        public string ctg_descricao { get; set; }

        /// <summary>
        /// Propriedade descrição resumida da ContaGerencial (table:contasgerenciais, column:ctg_descricaoresumida)
        /// </summary>
        public string ctg_descricaoResumida { get; set; }

        /// <summary>
        /// Propriedade observações da ContaGerencial (table:contasgerenciais, column: ctg_observacoes)
        /// </summary>
        public string ctg_observacoes { get; set; }

        /// <summary>
        /// Propriedade ativo da ContaGerencial (table:contasgerenciais, column: ctg_ativo)
        /// </summary>
        public bool ctg_ativo { get; set; }

        /// <summary>
        /// Propriedade nivel da conta (atribuida na linq ao consultar o código estruturado)
        /// </summary>
        public int nivel { get; set; }

        /// <summary>
        /// Propriedade que indica se pode ou nao ser selecionado ao consultar o estruturado
        /// (atribuida na linq ao consultar o código estruturado)
        /// </summary>
        public bool podeSelecionar { get; set; }
    }
}
