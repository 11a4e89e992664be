using MelbeTro.Helpers;


namespace MelbeTro.Domain.Services.CertificadoDigital
{
 

    /// <summary>
    /// Objeto para configuração do certificado digital.
    /// </summary>
    public class ConfiguracaoCertificado
    {
        /// <summary>
        /// Raw certificate file bytes and their password, as consumed by
        /// CertificadoDigital.ObterDeArquivo.
        /// </summary>
        public byte[] arquivo { get; set; }

        public string senha { get; set; }

        public TipoStore tipoStore { get; set; }

        public TipoDestinoCertificado tipoDestinoCertificado { get; set; }

        public MelbeTro.Domain.Enuns.Cobranca.TipoCertificado tipoCertificado { get; set; }
    }

    /// <summary>
    /// De onde o certificado é lido: do repositório do Windows ou dos bytes do arquivo (From).
    /// </summary>
    public enum TipoStore
    {
        Repositorio = 0,
        From = 1
    }

    /// <summary>
    /// Para que o certificado é usado: envio (autenticação TLS) ou assinatura do XML.
    /// </summary>
    public enum TipoDestinoCertificado
    {
        Ernvio = 0,
        Assinatura = 1
    }
}
