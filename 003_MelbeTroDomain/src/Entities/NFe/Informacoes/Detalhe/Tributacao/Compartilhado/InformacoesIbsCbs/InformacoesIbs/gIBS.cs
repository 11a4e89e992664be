namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs
{
    /// <summary>
    /// IBS da UF: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gIBSUF
    {
        public decimal pIBSUF { get; set; }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vIBSUF { get; set; }
    }

    /// <summary>
    /// IBS do município: alíquota, diferimento, redução and the value.
    /// </summary>
    public class gIBSMun
    {
        public decimal pIBSMun { get; set; }

        public gDif gDif { get; set; }

        public gRed gRed { get; set; }

        public decimal vIBSMun { get; set; }
    }

    /// <summary>
    /// Tributação regular (grupo gTribRegular); nothing fills it yet, so it is never written.
    /// </summary>
    public class gTribRegular
    {
    }

    /// <summary>
    /// Compras governamentais (grupo gTribCompraGov); nothing fills it yet, so it is never written.
    /// </summary>
    public class gTribCompraGov
    {
    }
}
