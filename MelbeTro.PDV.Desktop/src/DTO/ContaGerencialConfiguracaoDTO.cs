namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// DTO de ContaGerencialConfiguracaoDTO
    /// </summary>
    public class ContaGerencialConfiguracaoDTO
    {
        /// <summary>
        /// Propriedade Id (PK) da ContaGerencialConfiguracao (cgc_id) (PK) (table:contasgerenciais_configuracoes, column:cgc_id)
        /// </summary>
        public long cgc_id { get; set; }

        /// <summary>
        /// Propriedade Id (PK) da ContaGerencial (ctg_id) (PK) (table:contasgerenciais, column:ctg_id)
        /// </summary>
        public long ctg_id { get; set; }

        /// <summary>
        /// Propriedade tipo da configuração (column:cgc_tipo)
        /// </summary>
        public int cgc_tipo { get; set; }

        /// <summary>
        /// Propriedade conta gerencial de destino (column:cgc_contagerencialdestino)
        /// </summary>
        public long cgc_contagerencialdestino { get; set; }

        /// <summary>
        /// Propriedade descrição do tipo da conta gerencial
        /// </summary>
        public string cgc_descricaoTipo { get; set; }

        /// <summary>
        /// Propriedade descrição da conta destino relacionada a configuração.
        /// É possível que a conta destino seja de outra empresa, por isso
        /// haverá um campo na consulta montando o código estruturado do destino
        /// trazendo a empresa 1 uma configuração que tem como conta de destino 
        /// uma conta da empresa 2
        /// </summary>
        public string cgc_descricaocontadestino { get; set; }
    }
}
