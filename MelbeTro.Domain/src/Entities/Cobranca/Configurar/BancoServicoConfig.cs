/*
 * Per-bank settings for calls to a bank's Pix service. The constructor loads
 * EmissorSettings/Bancos/<bank code>.json under the application base directory into
 * ConfigEnderecoServico. OAuth, Pix data, a certificate and optional saving of exchanged files
 * then come through the Configura* methods. Validar checks that the required parts are present,
 * and GetPix and BuildUrl pick the homologation or production settings and build request URLs from
 * them. CertificadoConfig's setters keep its fields consistent with the chosen TipoCertificado.
 */
using System;
using System.Text;
using System.IO;

using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities.Cobranca.Enderecador;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns.Cobranca;
using MelbeTro.Domain.Services;

namespace MelbeTro.Domain.Entities.Cobranca.Configurar {
    /// <summary>
    /// Built in two stages: the constructor fixes code, environment and timeout and loads the
    /// endpoint file, then the Configura* calls must run before Validar. Validar fails on the first
    /// missing part, in the order OAuth, PixConfig, endpoint config. It does not check Certificado.
    /// </summary>
    public sealed class BancoServicoConfig {
        /// <summary>
        /// Set only by the constructor. GetPix reads it to choose the homologation or production
        /// settings.
        /// </summary>
        public TipoAmbiente Ambiente { get; }

        /// <summary>
        /// Used to name the endpoint file only during construction. Assigning it later does not
        /// reload ConfigEnderecoServico.
        /// </summary>
        public String CodigoBanco { get; set; }

        //Propriedades
        public bool      SalvarArquivoEnvioRetorno { get; private set; }
        public string    DiretorioSalvarArquivo    { get; private set; }
        /// <summary>
        /// The constructor always overwrites this initializer; its default of 60 * 1000 gives the
        /// same 60000.
        /// </summary>
        public int       Timeout                       { get; private set; } = 60000;

        public OAuthConfig  OAuth         { get; private set; }
        public PixConfig    PixConfig     { get; private set; }

        public ConfigServ        ConfigEnderecoServico{ get; private set; }
        public CertificadoConfig Certificado          { get; private set; }

        //Métodos
        private void Inicializar() {
            /* C APP - Configurar url de funcionamento de cada processo */
            CarregarConfigServ();
        }

        /// <summary>
        /// CodigoBanco must be set before Inicializar runs, because CarregarConfigServ builds the
        /// file name from it. If the file can't be read or parsed, construction fails with
        /// InvalidOperationException.
        /// </summary>
        public BancoServicoConfig(String codigoBanco,
                               TipoAmbiente ambiente,
                               int timeout = 60 * 1000) {
            CodigoBanco = codigoBanco;
            this.Ambiente   = ambiente;
            this.Timeout    = timeout;
            Inicializar();
        }

        /// <summary>
        /// Each call replaces any earlier OAuth settings; scope may be null.
        /// </summary>
        public void ConfiguraOAuth(string clientId, string clientSecret, string scope = null) {
            OAuth = new OAuthConfig(clientId: clientId, clientSecret: clientSecret, scope: scope);
        }

        /// <summary>
        /// Both values may be null and a PixConfig is still created. Validar checks only that this
        /// object exists, not that ChavePix is set.
        /// </summary>
        public void ConfiguraPix(string devAppKey = null,
                         string chavePix = null) {
            this.PixConfig = new PixConfig(devAppKey: devAppKey, chavePix: chavePix);
        }

        /// <summary>
        /// With salvar false it returns at once and leaves DiretorioSalvarArquivo as it was. With
        /// true it requires a non-blank path, creates the folder (no error if it exists) and only
        /// then stores the path.
        /// </summary>
        public void ConfiguraArquivoEnvioRetorno(bool salvar, string diretorio) {
            SalvarArquivoEnvioRetorno = salvar;
            if (!salvar)
                return;

            if (String.IsNullOrWhiteSpace(diretorio))
                throw new ArgumentException("Diretório inválido para salvar arquivos de retorno do Banco.");

            Directory.CreateDirectory(diretorio);
            DiretorioSalvarArquivo = diretorio;
        }

        public void Validar() {
            /*  C APP - Validar se as configurações foram colocadas */
            if (OAuth == null)
                throw new Exception("OAuth não configurado");

            if (PixConfig == null)
                throw new Exception("Config Pix não configurada (Chave Pix não informada)");

            if (ConfigEnderecoServico == null)
                throw new Exception("Config de serviço não carregada");
        }


        /// <summary>
        /// Any Ambiente other than taHomologacao yields the production settings.
        /// </summary>
        public PixEnvironment GetPix() {
            if (ConfigEnderecoServico?.Pix == null)
                throw new Exception("Config Pix não encontrada");

            return this.Ambiente == TipoAmbiente.taHomologacao ? ConfigEnderecoServico.Pix.Homologacao : ConfigEnderecoServico.Pix.Producao;
        }

        /// <summary>
        /// Follows standard relative URI resolution, so slashes matter. A base path of /api/v2/
        /// with cob gives /api/v2/cob, a base of /api/v2 with cob gives /api/cob, and /cob replaces
        /// the whole base path. Throws through GetPix when no Pix config was loaded.
        /// </summary>
        public string BuildUrl(string path) {
            // C APP - Combina a url base do ambiente + pata a rota específica
            return new Uri(new Uri(GetPix().BaseUrl), path).ToString();
        }

        /// <summary>
        /// Succeeds only once per instance; a second call throws even with other bytes. Null or
        /// empty arrays are rejected, but the password is not checked. The initializer sets
        /// TipoCertificado first because its setter clears the bytes and password, and the Senha
        /// check needs the type already set. Defaults are the XML-DSig RSA-SHA1 signature and SHA-1
        /// digest identifiers.
        /// </summary>
        public void ConfiguraCertificadoA1ByteArray(
            byte[] byteArrayCertificado,
            string senha,
            string signatureMethodSignedXML = "http://www.w3.org/2000/09/xmldsig#rsa-sha1",
            string digestMethodReference = "http://www.w3.org/2000/09/xmldsig#sha1") {
            if (Certificado != null) { throw new ArgumentException("O certificado já foi configurado previamente"); }
            if (byteArrayCertificado == null) { throw new ArgumentException("Byte array inválido"); }
            if (byteArrayCertificado.Length == 0) { throw new ArgumentException("Byte array inválido"); }

            //C APP - Bancos usam SHA1 para certificado e assinatura, então adotear esse valor como default, host permite alterar caso haja expecificidade
            Certificado = new CertificadoConfig() {
                TipoCertificado = TipoCertificado.A1ByteArray,
                ArrayBytesArquivo = byteArrayCertificado,
                SignatureMethodSignedXml = signatureMethodSignedXML,
                DigestMethodReference = digestMethodReference,
                Senha = senha,
            };
        }


        /// <summary>
        /// Reads the file, then deserializes it as ConfigServ. A failure in either step, such as a
        /// missing file or malformed JSON, is rethrown as InvalidOperationException naming only the
        /// bank code. Example: code 001 reads EmissorSettings/Bancos/001.json.
        /// </summary>
        private void CarregarConfigServ() {
            String nomeArquivo = $"{CodigoBanco}.json";
            String caminhoBase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmissorSettings", "Bancos");

            try {
                String conteudoJson = Utils.LerArquivo(caminhoBase, nomeArquivo);
                this.ConfigEnderecoServico = Utils.JsonDeserialize<ConfigServ>(conteudoJson);
            } catch (Exception) {
                throw new InvalidOperationException($"Não foi possível carregar config do banco {CodigoBanco}");
            }
        }
    }

    /// <summary>
    /// Holds one certificate's source and credentials. Setters reject fields that don't fit the
    /// current TipoCertificado, so the type has to be set before them.
    /// </summary>
    public class CertificadoConfig {
        private String _arquivo;
        private byte[] _arrayBytesArquivo;
        private String _cacheId;
        private String _senha;
        private String _serial;
        private TipoCertificado _tipoCertificado;

        public TipoCertificado TipoCertificado {
            get { return _tipoCertificado; }
            // Any assignment, even of the same type, clears Serial, Arquivo, Senha and
            // ArrayBytesArquivo first. These clears run under the old type and pass its checks,
            // since null is always accepted.
            set {
                Serial             = null;
                Arquivo            = null;
                Senha              = null;
                ArrayBytesArquivo  = null;

                _tipoCertificado = value;
            }
        }

        public String Serial {
            //PROPRIEDADE, não deve ser informada para Arquivo
            get { return _serial; }
            // Non-empty values are refused for A1Arquivo. Storing a non-empty serial clears
            // Arquivo, so at most one of the two is non-empty. Reassigning the current value
            // returns early.
            set {
                if (!String.IsNullOrEmpty(value) && TipoCertificado == TipoCertificado.A1Arquivo)
                    throw new Exception($"Para {this.TipoCertificado.retornaDescricao()} o {Utils.ObterPropriedadeInfo<CertificadoConfig, String>(this, c => c.Serial).Name} não deve ser informado.");

                if (value == _serial)
                    return;

                _serial = value;

                if (!String.IsNullOrEmpty(value))
                    Arquivo = null;
            }
        }

        public byte[] ArrayBytesArquivo {
            //PROPRIEDADE, informado quando o certificado do A1 não é em arquivo, ex: certificado vindo do banco de dados
            //Conteúdo do certificado em formato de array de bytes
            get { return _arrayBytesArquivo; }
            // Array comparison here is by reference: the same instance is a no-op, while a
            // different array with equal content is stored.
            set {
                if (value == _arrayBytesArquivo)
                    return;

                _arrayBytesArquivo = value;
            }
        }

        public String Arquivo {
            //PROPRIEDADE, informada somente para A1Arquivo
            //caminho competo, ex: d:\tmp\meucertificado.pfx
            get { return _arquivo; }
            // Mirror of Serial: non-empty paths are allowed only for A1Arquivo, and a non-empty
            // path clears Serial. That Serial = null call doesn't loop back, because Serial
            // touches Arquivo only for non-empty values.
            set {
                if (!String.IsNullOrEmpty(value) && TipoCertificado != TipoCertificado.A1Arquivo)
                    throw new Exception($"Para {this.TipoCertificado.retornaDescricao()} o {Utils.ObterPropriedadeInfo<CertificadoConfig, String>(this, c => c.Arquivo).Name} não deve ser informado!");

                if (value == _arquivo)
                    return;

                _arquivo = value;

                if (!String.IsNullOrEmpty(value))
                    Serial = null;
            }
        }

        public String Senha {
            get { return _senha; }
            // Non-empty passwords are refused for A1Automatico; null or empty is accepted for
            // every type.
            set {
                if (!String.IsNullOrEmpty(value) && TipoCertificado == TipoCertificado.A1Automatico)
                    throw new Exception($"Para {this.TipoCertificado.retornaDescricao()} o {Utils.ObterPropriedadeInfo<CertificadoConfig, String>(this, c => c.Senha).Name} não deve ser informada!");

                if (value == _senha)
                    return;

                _senha = value;
            }
        }

        public String CacheId {
            //PROPRIEDADE usada para identificar o cache do certificado em memoria
            get { return _cacheId; }
            set {
                if (value == _cacheId)
                    return;

                _cacheId = value;
            }
        }
        public bool ManterDadosEmCache { get; set; }

        public String SignatureMethodSignedXml { get; set; }

        public String DigestMethodReference { get; set; }
    }

    /// <summary>
    /// Immutable after construction; either value may be null.
    /// </summary>
    public sealed class PixConfig {
        public string DevAppKey { get; }
        public string ChavePix { get; }

        public PixConfig(
            string devAppKey,
            string chavePix) {
            this.DevAppKey = devAppKey;
            this.ChavePix = chavePix;
        }
    }

    /// <summary>
    /// Immutable after construction; none of the three values is checked.
    /// </summary>
    public sealed class OAuthConfig {
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string Scope { get; }

        /// <summary>
        /// Recomputed on every read as base64 of the UTF-8 text "clientId:clientSecret". For
        /// example, a and b give a:b, which encodes to YTpi. A null part becomes empty text, so a
        /// null secret gives a:.
        /// </summary>
        public string BasicAuth =>
            Convert.ToBase64String(
                Encoding.UTF8.GetBytes($"{ClientId}:{ClientSecret}"));

        public OAuthConfig(string clientId, string clientSecret, string scope) {
            this.ClientId = clientId;
            this.ClientSecret = clientSecret;
            this.Scope = scope;
        }
    }
}
