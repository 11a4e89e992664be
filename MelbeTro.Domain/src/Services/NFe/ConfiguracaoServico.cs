using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services.CertificadoDigital;

namespace MelbeTro.Domain.Services.NFe
{
    /// <summary>
    /// Configuração de acesso aos serviços da SEFAZ de um emitente: ambiente, UF, forma de emissão,
    /// modelo do documento, versões de cada serviço e o certificado digital que assina e autentica.
    /// </summary>
    public class ConfiguracaoServico
    {
        public ConfiguracaoServico()
        {
            tpAmb = TipoAmbiente.taHomologacao;
            tpEmis = TipoEmissao.Normal;
            ModeloDocumento = ModeloDocumentoNFe.NFe;
            TimeOut = 30000;
        }

        public ConfiguracaoServico(ConfiguracaoCertificado certificado) : this()
        {
            Certificado = certificado;
        }

        public ConfiguracaoCertificado Certificado { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public EstadoIBGE cUF { get; set; }
        public TipoEmissao tpEmis { get; set; }
        public ModeloDocumentoNFe ModeloDocumento { get; set; }
        public TipoDeEmissoraNFe TipoDeEmissora { get; set; }

        public VersaoServico VersaoNfeStatusServico { get; set; }
        public VersaoServico VersaoNFeAutorizacao { get; set; }
        public VersaoServico VersaoNFeRetAutorizacao { get; set; }
        public VersaoServico VersaoNfeConsultaProtocolo { get; set; }
        public VersaoServico VersaoNfeInutilizacao { get; set; }
        public VersaoServico VersaoRecepcaoEvento { get; set; }
        public VersaoServico VersaoNfeCartaCorrecao { get; set; }
        public VersaoServico VersaoNFeDistribuicaoDFe { get; set; }
        public VersaoServico VersaoNfeDownloadNF { get; set; }
        public VersaoServico VersaoNfeConsultaCadastro { get; set; }
        public VersaoServico? VersaoNFeCTeOSAutorizacao { get; set; }

        /// <summary>Pasta dos XSD da NF-e usados na validação do XML.</summary>
        public string DiretorioSchemas { get; set; }

        /// <summary>Tempo limite das chamadas aos serviços, em milissegundos.</summary>
        public int TimeOut { get; set; }
    }
}
