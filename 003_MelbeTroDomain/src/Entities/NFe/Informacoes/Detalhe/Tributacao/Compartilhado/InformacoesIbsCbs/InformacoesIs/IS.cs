namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIs
{
    /// <summary>
    /// Imposto Seletivo do item (grupo UB01).
    /// </summary>
    public class IS
    {
        public decimal vIS { get; set; }
    }
}
