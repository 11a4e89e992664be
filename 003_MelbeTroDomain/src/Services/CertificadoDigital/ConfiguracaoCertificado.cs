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

        }
    }
