namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs
{
    /// <summary>
    /// CBS: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gCBS
    {
        public decimal pCBS { get; set; }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vCBS { get; set; }
    }
}
