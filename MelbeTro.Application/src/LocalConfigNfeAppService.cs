/*
 * Manages each location's electronic-invoice (NF-e/NFC-e) settings, including its A1 certificate.
 * Incoming certificates arrive as base64 text, sometimes with a data-URL prefix. They are decoded
 * and opened with their password, then checked for expiry and for a CNPJ match against the
 * location. Editar and Incluir call each other, so either one can be used whether or not a
 * settings row already exists. Branch locations without their own settings use the head-office
 * (matriz) location's settings. The read methods follow that fallback, and DownloadDados exposes
 * the raw row for synchronisation.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System.Linq;
using MelbeTro.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Local = MelbeTro.Domain.Entities.Local;

namespace MelbeTro.Application
{
    public class LocalConfigNfeAppService : EntidadeDownloadAppService, ILocalConfigNfeAppService
    {
        private MelbeTroContext _contexto;
        /// <summary>
        /// Only RetornaConfiguracaoNfe, and through it retornaDataVencimentoCertificado, use this
        /// injected context. Every other method opens its own new contexts.
        /// </summary>
        public LocalConfigNfeAppService(MelbeTroContext contexto = null) : base() {
            _contexto = contexto ?? new MelbeTroContext();
        }
        /// <summary>
        /// The result is an IQueryable, so the query runs only when the caller enumerates it.
        /// </summary>
        public IQueryable<LocalConfigNFe> Listar(long codigoLocal)
        {
            IQueryable<LocalConfigNFe> localConfigNfe;
            LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(new MelbeTroContext());

            localConfigNfe = repLocalConfigNFe.Consultar(l => l.loc_id == codigoLocal);

            return localConfigNfe;
        }
        /// <summary>
        /// The dynamic argument must carry loc_id, conteudo and lcn_senhacertificado. Expiry makes
        /// this method throw. A CNPJ mismatch does not throw; it is only recorded in validaCnpj.
        /// </summary>
        public IEnumerable<LocalConfigEnvioNfeDTO> RetornaValidadeCertificado(dynamic certificado)
        {
            try
            {
                LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
                List<LocalConfigEnvioNfeDTO> retorno = new List<LocalConfigEnvioNfeDTO>();

                Local dadosLocal = repLocal.BuscarPorId((long)certificado.loc_id);
                // This removes the data-URL prefix sent by browsers so that only base64 remains.
                // Text without the prefix passes through unchanged.
                string certificadoLimpo = ((string)certificado.conteudo).Replace("data:application/x-pkcs12;base64,", "");
                byte[] cert = Convert.FromBase64String(certificadoLimpo);
                // These flags put the private key in the machine key store and keep it there after
                // the object is released.
                X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
                X509Certificate2 certificadoInfo = new X509Certificate2(cert, certificado.lcn_senhacertificado.Value, keyStorageFlags);
                DateTime dataValidade = certificadoInfo.NotAfter;

                // NotAfter is in local time, so comparing it with DateTime.Now is consistent. A
                // certificate that expires exactly now counts as expired.
                if (dataValidade <= DateTime.Now)
                {
                    throw new Exception("O Certificado digital está vencido!");
                }

                LocalConfigEnvioNfeDTO validaCertificado = new LocalConfigEnvioNfeDTO();
                validaCertificado.dataValidade = dataValidade;
                validaCertificado.validaCnpj = CertificadoDigitalHelper.VerificaCnpjCertificado(dadosLocal.loc_cnpj.Numero, certificadoInfo);
                retorno.Add(validaCertificado);

                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// This updates the settings row for configLocal.loc_id. If no row exists, it hands off to
        /// Incluir, which creates one.
        /// </summary>
        public LocalConfigNFe Editar(LocalConfigNfe configLocal)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(new MelbeTroContext());
            long codigoLocal = configLocal.loc_id;

            LocalConfigNFe localConfigNFe = repLocalConfigNFe.Buscar(c => c.loc_id == codigoLocal);
            if (localConfigNFe != null)
            {
                Local dadosLocal = repLocal.BuscarPorId(localConfigNFe.loc_id);

                // An empty conteudo means no new certificate was sent. In that case the stored
                // certificate, its expiry date and its password stay as they are.
                string certificado = configLocal.conteudo;
                byte[] cert = null;
                if (!String.IsNullOrEmpty(certificado))
                {
                    cert = Convert.FromBase64String(certificado.Replace("data:application/x-pkcs12;base64,", ""));
                }

                localConfigNFe.SetLcn_AmbienteEmissao(configLocal.lcn_ambienteemissao);
                localConfigNFe.SetLcn_TipoEmissao(configLocal.lcn_tipoemissao);
                localConfigNFe.SetLcn_MotivoContingencia(configLocal.lcn_motivocontingencia);
                localConfigNFe.SetLcn_idtokennfcehom(configLocal.lcn_idtokennfcehom);
                localConfigNFe.SetLcn_tokennfcehom(configLocal.lcn_tokennfcehom);
                localConfigNFe.SetLcn_idtokennfceprod(configLocal.lcn_idtokennfceprod);
                localConfigNFe.SetLcn_tokennfceprod(configLocal.lcn_tokennfceprod);
                localConfigNFe.SetLcn_TokenIbpt(configLocal.lcn_tokenibpt);

                if (cert != null)
                {
                    // A password is required only when a new certificate is sent.
                    if (String.IsNullOrEmpty(configLocal.lcn_senhacertificado))
                    {
                        throw new Exception("A senha do certificado digital não foi informada!");
                    }

                    X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
                    X509Certificate2 certificadoInfo = new X509Certificate2(cert, configLocal.lcn_senhacertificado, keyStorageFlags);
                    DateTime dataValidade = Convert.ToDateTime(certificadoInfo.NotAfter);

                    // Ownership is checked before expiry. An expired certificate belonging to
                    // another company therefore reports the ownership error.
                    if (!CertificadoDigitalHelper.VerificaCnpjCertificado(dadosLocal.loc_cnpj.Numero, certificadoInfo))
                    {
                        throw new Exception("O certificado digital não pertence a esta empresa ou sua respectiva matriz!");
                    }
                    else if (dataValidade <= DateTime.Now)
                    {
                        throw new Exception("O Certificado digital está vencido!");
                    }
                    else
                    {
                        // The certificate bytes, expiry date and password are stored only after
                        // both checks pass. A failed check leaves the entity's certificate fields
                        // unchanged.
                        localConfigNFe.SetLcn_CertificadoA1(cert);
                        localConfigNFe.SetLcn_ValidadeCertificado(dataValidade);
                        localConfigNFe.SetLcn_SenhaCertificado(configLocal.lcn_senhacertificado);
                    }

                }
                // Emission types above 1 stamp the current time as the contingency start. Type 1,
                // for example, clears both the timestamp and the contingency reason.
                if(configLocal.lcn_tipoemissao > 1)
                {
                    localConfigNFe.SetLcn_DataHoraContingencia(DateTime.Now);
                }
                else
                {
                    localConfigNFe.SetLcn_DataHoraContingencia(null);
                    localConfigNFe.SetLcn_MotivoContingencia("");
                }
                repLocalConfigNFe.Editar(localConfigNFe);
                repLocalConfigNFe.Commit();
            }
            else
            {
                localConfigNFe = Incluir(configLocal);
            }

            return localConfigNFe;
        }
        /// <summary>
        /// This creates the settings row for configLocal.loc_id. If a row already exists, it
        /// delegates to Editar, so the two methods never create duplicates for one location.
        /// </summary>
        public LocalConfigNFe Incluir(LocalConfigNfe configLocal)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(new MelbeTroContext());
            Local dadosLocal = repLocal.BuscarPorId(configLocal.loc_id);

            LocalConfigNFe localConfigNFe = null;

            long codigoLocal = configLocal.loc_id;
            if (repLocalConfigNFe.Buscar(c => c.loc_id == codigoLocal) == null)
            {
                string certificado = configLocal.conteudo;
                byte[] cert = null;
                if (!String.IsNullOrEmpty(certificado))
                {
                    cert = Convert.FromBase64String(certificado.Replace("data:application/x-pkcs12;base64,", ""));
                }
                // The contingency timestamp is set only when the emission type is above 1, the
                // same rule Editar follows.
                DateTime? dataHoraContingencia = null;
                if(configLocal.lcn_tipoemissao > 1)
                {
                    dataHoraContingencia = DateTime.Now;
                }

                // This stays null when no certificate is sent, so the new row is saved without a
                // certificate or expiry date.
                DateTime? dataValidade = null;
                if (cert != null)
                {
                    if(String.IsNullOrEmpty(configLocal.lcn_senhacertificado))
                    {
                        throw new Exception("A senha do certificado digital não foi informada!");
                    }

                    X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
                    X509Certificate2 certificadoInfo = new X509Certificate2(cert, configLocal.lcn_senhacertificado, keyStorageFlags);

                    dataValidade = Convert.ToDateTime(certificadoInfo.NotAfter);

                    if (!CertificadoDigitalHelper.VerificaCnpjCertificado(dadosLocal.loc_cnpj.Numero, certificadoInfo))
                    {
                        throw new Exception("O certificado digital não pertence a esta empresa ou sua respectiva matriz!");
                    }
                    else if(dataValidade.Value <= DateTime.Now)
                    {
                        throw new Exception("O Certificado digital está vencido!");
                    }
                }

                // The certificate bytes and the password can both be null here. Only the checks
                // above guard their consistency.
                localConfigNFe = new LocalConfigNFe(configLocal.loc_id, cert, configLocal.lcn_senhacertificado,
                    dataValidade, configLocal.lcn_ambienteemissao, configLocal.lcn_tipoemissao, dataHoraContingencia,
                    configLocal.lcn_motivocontingencia, 0, 0, configLocal.lcn_tokenibpt, 
                    configLocal.lcn_idtokennfceprod, configLocal.lcn_tokennfceprod, 
                    configLocal.lcn_idtokennfcehom, configLocal.lcn_tokennfcehom);

                repLocalConfigNFe.Inserir(localConfigNFe);
                repLocalConfigNFe.Commit();
            }
            else
            {
                localConfigNFe = Editar(configLocal);
            }

            return localConfigNFe;
        }
        /// <summary>
        /// The result is reported through retorno/motivo instead of by throwing. Any exception is
        /// caught and its message becomes motivo with retorno false.
        /// </summary>
        public LocalConfigNFeDTO RetornaInformacaoCertificado(long codigoLocal)
        {
            LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(new MelbeTroContext());
            LocalConfigNFeDTO validaCertificado = new LocalConfigNFeDTO();
            try
            {
                LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

                Local dadosLocal = repLocal.BuscarPorId(codigoLocal);
                LocalConfigNFe localConfigNFe = repLocalConfigNFe.Buscar(c => c.loc_id == codigoLocal);
                


                if (localConfigNFe != null)
                {
                    X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet;
                    // The using statement has no braces, so it covers the whole if/else chain
                    // below. The certificate is disposed after the result is chosen. PersistKeySet
                    // is left out here because the certificate is only read.
                    using (X509Certificate2 certificado = new X509Certificate2(localConfigNFe.lcn_certificadoa1, localConfigNFe.lcn_senhacertificado, keyStorageFlags))

                    if (Convert.ToDateTime(certificado.NotAfter) <= DateTime.Now)
                    {
                        validaCertificado.retorno = false;
                        validaCertificado.motivo = "O certificado para Emissão de Nota Fiscal Eletrônica está vencido.";
                    }
                    else if (!CertificadoDigitalHelper.VerificaCnpjCertificado(dadosLocal.loc_cnpj.Numero, certificado))
                    {
                        validaCertificado.retorno = false;
                        validaCertificado.motivo = "O certificado digital não pertence a esta empresa ou sua respectiva matriz!";
                    }
                    else
                    {
                        validaCertificado.retorno = true;
                        validaCertificado.motivo = "Certificado Ok - (" + certificado.Subject + ")";
                    }
                }
                else
                {
                    // A location flagged as matriz has nothing to fall back to, so it reports
                    // failure.
                    if (dadosLocal.loc_matriz)
                    {
                        validaCertificado.retorno = false;
                        validaCertificado.motivo = "Esta Filial não possui um certificado configurado para Emissão de Nota Fiscal Eletrônica.";
                    }
                    else
                    {
                        // Otherwise it finds the matriz of the same company and re-runs the check
                        // on that location's settings. The matriz's result becomes this location's
                        // result.
                        Local localMatriz = repLocal.Buscar(l => l.emp_id == dadosLocal.emp_id && l.loc_matriz == true);
                        validaCertificado = RetornaInformacaoCertificado(localMatriz.loc_id);
                    }
                }

            }
            catch (Exception ex)
            {
                validaCertificado.retorno = false;
                validaCertificado.motivo = ex.Message;
            }

            return validaCertificado;
        }

        /// <summary>
        /// Returns the location's own settings if they exist. Otherwise a non-matriz location gets
        /// its company's matriz settings. It returns null for a matriz without settings, or when no
        /// matriz is found.
        /// </summary>
        public LocalConfigNFe RetornaConfiguracaoNfe(long codigoLocal)
        {
            LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(_contexto);
            LocalConfigNFe configLocal = repLocalConfigNFe.Buscar(c => c.loc_id == codigoLocal);

            if (configLocal == null)
            {
                LocalRepository repLocal = new LocalRepository(_contexto);

                Local dadosLocal = repLocal.BuscarPorId(codigoLocal);
                if (dadosLocal.loc_matriz)
                {
                    return null;
                }

                Local localMatriz = repLocal.Buscar(l => l.emp_id == dadosLocal.emp_id && l.loc_matriz == true);
                // The recursion goes at most one level deep: the matriz call either finds settings
                // or returns null at the matriz check.
                if (localMatriz != null)
                    return RetornaConfiguracaoNfe(localMatriz.loc_id);
            }

            return configLocal;
        }

        /// <summary>
        /// This expects RetornaConfiguracaoNfe to find settings, with a stored certificate, for the
        /// location or its matriz.
        /// </summary>
        public DateTime retornaDataVencimentoCertificado(long codigoLocal)
        {
            LocalConfigNFe localConfigNFe = RetornaConfiguracaoNfe(codigoLocal);

            X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet;
            using (X509Certificate2 certificado = new X509Certificate2(localConfigNFe.lcn_certificadoa1, localConfigNFe.lcn_senhacertificado, keyStorageFlags))
                return Convert.ToDateTime(certificado.NotAfter);
        }

        /// <summary>
        /// Only codigoLocal filters the query. The company, date and paging arguments don't affect
        /// it, and total is always reported as 1.
        /// </summary>
        public override MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            // The raw row is mapped onto the synchronisation DTO, not the entity. No matriz
            // fallback is applied here.
            RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.LocalConfigNFeDTO> repLocalConfigNFeDTO = new RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.LocalConfigNFeDTO>(new MelbeTroContext());
            List<Object> parametros = new List<Object>();
            parametros.Add(codigoLocal);
            string cSql = "SELECT * FROM LocalConfigNFe WHERE LocalConfigNFe.loc_id = {0}";

            var retornoLocalDTO = new MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO
            {
                dados = repLocalConfigNFeDTO.ComandoSql(cSql, parametros),
                total = 1
            };

            return retornoLocalDTO;
        }
    }
}
