using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Per-branch settings for electronic invoice issue. Only DataMember members take part in
    /// DataContract serialization, so the certificate, its password and the two monitoring sequence
    /// strings are left out of it.
    /// </summary>
    [DataContract]
    public class LocalConfigNFe : EntidadeSincro
    {
        [DataMember]
        public long lcn_id { get; set; }

        /*  Tipo do Ambiente da NFe: 1 - Produção o; 2 – Homologação */

        [DataMember]
        public long loc_id { get; private set; }

        /// <summary>
        /// Raw certificate bytes. Null means no certificate, and then SetLcn_SenhaCertificado does
        /// not require a password.
        /// </summary>
        public byte[] lcn_certificadoa1 { get; private set; }

        public string lcn_senhacertificado { get; private set; }

        [DataMember]
        public DateTime? lcn_validadecertificado { get; private set; }

        [DataMember]
        public int lcn_ambienteemissao { get; private set; }

        [DataMember]
        public int lcn_tipoemissao { get; private set; }

        /*
           1 – Normal – emissão normal;
           2 – Contingência FS – emissão em contingência com impressão do DANFE em Formulário de Segurança;
           3 - Contingência SCAN- emissão em contingência no Sistema de Contingência do Ambiente Nacional - SCAN;
           4 - Contingência DPEC - emissão em contingência com envio da Declaração Prévia de Emissão em Contingência (DPEC) – NT2013.003-v1.60, somente para NFC-e;
           5 - Contingência FS-DA - emissão em contingência com impressão do DANFE em Formulário de Segurança para Impressora Térmica (DANFE NFC-e) – NT2013.003-v1.60, somente para NFC-e;
         */

        [DataMember]
        public DateTime? lcn_datahoracontingencia { get; private set; }

        /// <summary>
        /// Required only while lcn_tipoemissao is above 1; see SetLcn_MotivoContingencia.
        /// </summary>
        [DataMember]
        public string lcn_motivocontingencia { get; private set; }

        /// <summary>
        /// Kept as text padded to 15 digits by SetLcn_MonitoramentoNsuProducao, not as a number.
        /// </summary>
        public string lcn_monitoramentonsuproducao { get; private set; }

        public string lcn_monitoramentonsuhomologacao { get; private set; }

        [DataMember]
        public string lcn_tokenibpt { get; private set; }
        [DataMember]
        public string lcn_idtokennfceprod { get; private set; }

        [DataMember]
        public string lcn_tokennfceprod { get; private set; }
        [DataMember]
        public string lcn_idtokennfcehom { get; private set; }

        [DataMember]
        public string lcn_tokennfcehom { get; private set; }

        [DataMember]
        public int lcn_tipoemissaonfce { get; private set; } //1-Online, 2-Offline

        [DataMember]
        public int? lcn_retornoemissaonormal { get; private set; } //0-Sucesso, 1-Falha

        [DataMember]
        public string lcn_usuarioprefeitura { get; private set; }   

        [DataMember]
        public string lcn_senhaprefeitura { get; private set; }     

        [DataMember]
        public int? lcn_nsunfseproducao { get; private set; }

        [DataMember]
        public int? lcn_nsunfsehomologacao { get; private set; }

        [DataMember]
        public string lcn_tokennfsehomologacao { get; private set; } //Usado para autenticar a Empresa na Integracao de NFSe 

        [DataMember]
        public string lcn_tokennfseproducao { get; private set; } //Usado para autenticar a Empresa na Integracao de NFSe

        [DataMember]
        public string lcn_urlnfsehomologacao { get; private set; }

        [DataMember]
        public string lcn_urlnfseproducao { get; private set; }

        [DataMember]
        public int? lcn_nsucteproducao { get; private set; }

        [DataMember]
        public int? lcn_nsuctehomologacao { get; private set; }

        /// <summary>
        /// Unlike the certificate fields, the Local navigation property is a DataMember and
        /// serializes with these settings.
        /// </summary>
        [DataMember]

        public virtual Local Local { get; set; }

        //construtor para  o EF
        protected LocalConfigNFe()
        {
        }

        /// <summary>
        /// Setter order matters. The certificate must be set before its password, and the emission
        /// type before the contingency reason, because those checks read the value already on the
        /// object.
        /// </summary>
        public LocalConfigNFe(long localId, byte[] certificadoA1, string senhaCertificado, DateTime? validadeCertificado, int ambienteEmissao, int tipoEmissao, DateTime? dataHoraEntradaContingencia, string motivoContingencia, long monitoramentoNsuProducao, long monitoramentoNsuHomologacao, string tokenibpt, string idTokenNfceProducao, string tokenNfceProducao, string idTokenNfceHomologacao, string tokenNfceHomologacao)
        {
            SetLoc_Id(localId);
            SetLcn_CertificadoA1(certificadoA1);
            SetLcn_SenhaCertificado(senhaCertificado);
            SetLcn_ValidadeCertificado(validadeCertificado);
            SetLcn_AmbienteEmissao(ambienteEmissao);
            SetLcn_TipoEmissao(tipoEmissao);
            SetLcn_DataHoraContingencia(dataHoraEntradaContingencia);
            SetLcn_MotivoContingencia(motivoContingencia);
            SetLcn_MonitoramentoNsuProducao(monitoramentoNsuProducao);
            SetLcn_MonitoramentoNsuHomologacao(monitoramentoNsuHomologacao);
            SetLcn_TokenIbpt(tokenibpt);
            SetLcn_idtokennfceprod(idTokenNfceProducao);
            SetLcn_tokennfceprod(tokenNfceProducao);
            SetLcn_idtokennfcehom(idTokenNfceHomologacao);
            SetLcn_tokennfcehom(tokenNfceHomologacao);
        }

        /// <summary>
        /// Método para definir a Loja
        /// </summary>
        /// <param name="localId"></param>
        public void SetLoc_Id(long localId)
        {
            // The local id is validated by the guard before it is stored.
            Guard.ParaIdValido(localId, "O código do local não foi informado!");

            loc_id = localId;
        }

        /// <summary>
        /// Método para definir o certificado digital A1
        /// </summary>
        /// <param name="certificadoA1"></param>
        public void SetLcn_CertificadoA1(byte[] certificadoA1)
        {
            lcn_certificadoa1 = certificadoA1;
        }

        /// <summary>
        /// Método para definir a senha do certificado digital
        /// </summary>
        /// <param name="senhaCertificado"></param>
        public void SetLcn_SenhaCertificado(string senhaCertificado)
        {
            // The check reads whatever certificate is set at this moment. Setting a certificate
            // afterwards does not re-run it.
            if (lcn_certificadoa1 != null)
            {
                Guard.ParaNullOuEmBranco(senhaCertificado, "A senha do certificado digital não foi informada!");
            }

            lcn_senhacertificado = senhaCertificado;
        }

        /// <summary>
        /// Método para definir a validade do certificado digital
        /// </summary>
        /// <param name="validadeCertificado"></param>
        public void SetLcn_ValidadeCertificado(DateTime? validadeCertificado)
        {
            lcn_validadecertificado = validadeCertificado;
        }

        /// <summary>
        /// Método para definir o ambiente de emissão do Nfe: 1 - Produção o; 2 – Homologação
        /// </summary>
        /// <param name="ambienteEmissao"></param>
        public void SetLcn_AmbienteEmissao(int ambienteEmissao)
        {
            lcn_ambienteemissao = ambienteEmissao;
        }

        /// <summary>
        /// Método para definir o tipo de emissão
        /// </summary>
        /// <param name="tipoEmissao"></param>
        public void SetLcn_TipoEmissao(int tipoEmissao)
        {
            lcn_tipoemissao = tipoEmissao;
        }

        /// <summary>
        /// Método para definir a data e hora em que a empresa entrou em contingência
        /// </summary>
        /// <param name="dataHoraContingencia"></param>
        public void SetLcn_DataHoraContingencia(DateTime? dataHoraContingencia)
        {
            lcn_datahoracontingencia = dataHoraContingencia;
        }

        /// <summary>
        /// Método para definir o Motivo do por que a Empresa entrou em contingência, justificativa para entrada em contingência (Min-15 Max-256)
        /// </summary>
        /// <param name="motivoContingencia"></param>
        public void SetLcn_MotivoContingencia(string motivoContingencia)
        {
            // Type 1 is normal issue; any higher type is contingency and needs a reason. Changing
            // the type later does not re-check the stored reason.
            if (lcn_tipoemissao > 1)
            {
                Guard.ParaNullOuEmBranco(motivoContingencia, "O motivo de entrada em contingência não foi informado!");
            }

            lcn_motivocontingencia = motivoContingencia;
        }

        /// <summary>
        /// Método para definir o NUM SEQ de busca de notas de compras no Sefaz de Produção
        /// </summary>
        /// <param name="monitoramentoNsuProducao"></param>
        public void SetLcn_MonitoramentoNsuProducao(long monitoramentoNsuProducao)
        {
            // Left-pads to 15 digits, so 42 becomes "000000000000042". A negative value keeps its
            // minus sign in front, and a value longer than 15 digits is kept whole, not cut.
            lcn_monitoramentonsuproducao = monitoramentoNsuProducao.ToString("D15");
        }

        /// <summary>
        /// Método para definir o NUM SEQ de busca de notas de compras no Sefaz de Homologação
        /// </summary>
        /// <param name="monitoramentoNsuHomologacao"></param>
        public void SetLcn_MonitoramentoNsuHomologacao(long monitoramentoNsuHomologacao)
        {
            // Same 15-digit padding as the production sequence, so 7 becomes "000000000000007".
            lcn_monitoramentonsuhomologacao = monitoramentoNsuHomologacao.ToString("D15");
        }

        public void SetLcn_TokenIbpt(string tokenIbpt)
        {
            lcn_tokenibpt = tokenIbpt;
        }

        public void SetLcn_idtokennfceprod(string idTokenProducao)
        {
            lcn_idtokennfceprod = idTokenProducao;
        }

        public void SetLcn_tokennfceprod(string tokenProducao)
        {
            lcn_tokennfceprod = tokenProducao;
        }

        public void SetLcn_idtokennfcehom(string idTokenHomologacao)
        {
            lcn_idtokennfcehom = idTokenHomologacao;
        }

        public void SetLcn_tokennfcehom(string tokenHomologacao)
        {
            lcn_tokennfcehom = tokenHomologacao;
        }
    }
}
