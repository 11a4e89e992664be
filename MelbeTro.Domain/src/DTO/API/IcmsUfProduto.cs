namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Tributação de ICMS escolhida para o produto na UF do local.
    /// </summary>
    public class IcmsUfProduto
    {
        public TributacaoIcms icm_id { get; set; }
        public long loc_id { get; set; }
    }
}
