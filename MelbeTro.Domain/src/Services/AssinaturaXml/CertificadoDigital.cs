/*
 * Loads X509 certificates from several sources. The public ObterDeArquivo overloads build a
 * certificate directly from bytes and a password. ObterCertificado takes a CertificadoConfig and
 * picks a loader by TipoCertificado: the current user's personal store by serial, a byte array, or
 * a file path. It can keep the result in a static dictionary shared by the whole process, keyed by
 * CacheId or, when CacheId is empty, by the certificate's serial number.
 */
using System.Security.Cryptography.X509Certificates;
using MelbeTro.Domain.Services.CertificadoDigital;
using System;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using System.Collections.Generic;
using MelbeTro.Domain.Enuns.Cobranca;
using System.IO;

namespace MelbeTro.Domain.Services.AssinaturaXml
{
    public static class CertificadoDigital
    {
        /// <summary>
        /// Keyed by CacheId; only ObterCertificado writes to it, and nothing in this class removes
        /// entries.
        /// </summary>
        private static readonly Dictionary<string, X509Certificate2> CacheCertificado = new Dictionary<string, X509Certificate2>();

        public static X509Certificate2 ObterDeArquivo(byte[] arquivo, string senha)
        {
            return new X509Certificate2(arquivo, senha, X509KeyStorageFlags.MachineKeySet);
        }

        public static X509Certificate2 ObterDeArquivo(ConfiguracaoCertificado cnfCertificado)
        {
            try
            {
                // Unlike the byte overload, this one marks the key exportable and persisted. Any
                // load failure is wrapped in a "not found" exception, with the cause as the inner
                // exception.
                return new X509Certificate2(cnfCertificado.arquivo,cnfCertificado.senha, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Certificado digital não encontrado!", ex);
            }
        }

        public static X509Certificate2 ObterCertificado(CertificadoConfig configuracaoCertificado)
        {
            try
            {
                if (configuracaoCertificado == null)
                    throw new ArgumentNullException(nameof(configuracaoCertificado), "Informar o certificado digital");

                // With caching off, each call loads a new certificate and CacheId is left
                // untouched.
                if (!configuracaoCertificado.ManterDadosEmCache)
                    return ObterDadosCertificado(configuracaoCertificado);

                // A cache hit returns the same certificate instance to every caller that uses that
                // CacheId.
                if (!String.IsNullOrEmpty(configuracaoCertificado.CacheId) && CacheCertificado.ContainsKey(configuracaoCertificado.CacheId))
                    return CacheCertificado[configuracaoCertificado.CacheId];

                var dadosCertificado = ObterDadosCertificado(configuracaoCertificado);
                // Example: with an empty CacheId and serial ABC123, the key is ABC123, and it is
                // written back into the config so the next call with the same object hits the
                // cache.
                var cacheId = String.IsNullOrEmpty(configuracaoCertificado.CacheId) ? dadosCertificado.SerialNumber : configuracaoCertificado.CacheId;
                configuracaoCertificado.CacheId = cacheId;

                // Dictionary.Add throws if the key is already present, for instance when another
                // config with an empty CacheId cached the same serial; the catch below wraps that.
                CacheCertificado.Add(cacheId, dadosCertificado);

                return CacheCertificado[cacheId];
            }
            catch (Exception ex)
            {
                // Every failure in this method, the null-config check included, surfaces as this
                // wrapper, with the original as the inner exception.
                throw new Exception("Falha ao listar certificados digitais", ex);
            }
        }
        
        private static X509Certificate2 ObterDadosCertificado(CertificadoConfig configuracaoCertificado)
        {
            // A3 and any unlisted value throw ArgumentOutOfRangeException, which ObterCertificado
            // then wraps.
            switch (configuracaoCertificado.TipoCertificado)
            {
                case TipoCertificado.A1Repositorio:
                    return ObterDoRepositorio(configuracaoCertificado.Serial, OpenFlags.MaxAllowed);
                case TipoCertificado.A1ByteArray:
                    return ObterDoArrayBytes(configuracaoCertificado.ArrayBytesArquivo, configuracaoCertificado.Senha);
                case TipoCertificado.A1Arquivo:
                    return ObterDeArquivo(configuracaoCertificado.Arquivo, configuracaoCertificado.Senha);
                case TipoCertificado.A3:
                    throw new ArgumentOutOfRangeException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private static X509Certificate2 ObterDoRepositorio(string serial, OpenFlags opcoesDeAbertura)
        {
            if (String.IsNullOrEmpty(serial))
                throw new ArgumentException("O número de série do certificado digital não foi informado!");

            X509Certificate2 x509Certificate = null;
            var store = ObterX509Store(opcoesDeAbertura);

            try
            {
                // The serial match ignores case. The loop does not stop at the first match, so if
                // several certificates match, the last one enumerated is returned.
                foreach (var cert in store.Certificates)
                    if (cert.SerialNumber != null && cert.SerialNumber.ToUpper().Equals(serial?.ToUpper(), StringComparison.InvariantCultureIgnoreCase))
                        x509Certificate = cert;

                // This not-found exception is caught right below and wrapped, so callers see the
                // repository message with this one as the inner exception.
                if (x509Certificate == null)
                    throw new Exception($"Certificado digital nº {serial.ToUpper()} não encontrado!");
            }
            catch (Exception ex)
            {
                throw new Exception("Não foi possivel obter certificado digital do repositorio.", ex);
            }
            finally
            {
                // The store is closed on both success and failure.
                store.Close();
            }

            return x509Certificate;
        }

        private static X509Store ObterX509Store(OpenFlags openFlags)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(openFlags);

            return store;
        }

        private static X509Certificate2 ObterDeArquivo(string arquivo, string senha)
        {
            // Checking the path first puts the missing path in the message; this loader uses only
            // the machine key set, without the exportable or persist flags.
            if (!File.Exists(arquivo))
                throw new Exception($"Certificado digital {arquivo} não encontrado!");

            return new X509Certificate2(arquivo, senha, X509KeyStorageFlags.MachineKeySet);
        }
        
        private static X509Certificate2 ObterDoArrayBytes(byte[] arrayBytes, string senha)
        {
            try
            {
                return new X509Certificate2(arrayBytes, senha, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
                // Load failures from bytes, such as a wrong password, become an ArgumentException
                // with the cause as the inner exception.
                throw new ArgumentException("Não foi possivel converter o stream para o certificado.", ex);
            }
        }
    }
}
