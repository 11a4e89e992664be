namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Configuração de emissão de NF-e/NFC-e do local; conteudo traz o certificado A1 em base64
    /// (data URL) quando um novo é enviado.
    /// </summary>
    public class LocalConfigNfe
    {
        public long loc_id { get; set; }
        public int lcn_ambienteemissao { get; set; }
        public int lcn_tipoemissao { get; set; }
        public string lcn_motivocontingencia { get; set; }
        public string lcn_senhacertificado { get; set; }
        public string lcn_tokenibpt { get; set; }
        public string lcn_idtokennfceprod { get; set; }
        public string lcn_tokennfceprod { get; set; }
        public string lcn_idtokennfcehom { get; set; }
        public string lcn_tokennfcehom { get; set; }
        public string conteudo { get; set; }
    }
}
