/*
 * Represents an NF-e addressed to a local (loc_id), built either from explicit fields or from a
 * compressed distribution document. The string and loteDistDFeInt constructors set the local and
 * environment first. CarregaDadosNFeDestinada then decompresses the payload with
 * ComprimeString.Unzip, parses it with FuncoesXml.XmlStringParaClasse according to the tipo label,
 * and fills the fields from a summary (resNFe) or an event (procEventoNFe). The issuer's CPF or
 * CNPJ always passes through SetNfd_CpfCnpjEmissor, which accepts only 11 or 14 characters.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfeDestinada
    {
        [DataMember]
        public string nfd_chavenfe { get; private set; }
        /// <summary>
        /// loc_id and nfd_ambienteemissao lack [DataMember], so DataContractSerializer leaves them
        /// out of the contract even though the entity keeps them.
        /// </summary>
        public long loc_id { get; private set; }
        [DataMember]
        public long nfd_numeronf { get; private set; }
        [DataMember]
        public int nfd_serienf { get; private set; }
        [DataMember]
        public int nfd_modelodocumento { get; private set; }
        public int nfd_ambienteemissao { get; private set; }
        [DataMember]
        public string nfd_cpfcnpjemissor { get; private set; }
        [DataMember]
        public string nfd_nomeemissor { get; private set; }
        [DataMember]
        public DateTime nfd_datahoraemissao { get; private set; }
        [DataMember]
        public int nfd_tipodocumento { get; private set; }
        [DataMember]
        public decimal nfd_valortotal { get; private set; }
        [DataMember]
        public DateTime nfd_datahoraautorizacao { get; private set; }
        [DataMember]
        public string nfd_protocolo { get; private set; }
        [DataMember]
        public int nfd_situacaonfe { get; private set; }
        /// <summary>
        /// No constructor sets this or nfd_datainclusao. The manifest field stays null until
        /// SetNfd_ManifestoDestinatario stores the int of a TipoManifesto.
        /// </summary>
        [DataMember]
        public int? nfd_manifestodestinatario { get; private set; }
        [DataMember]
        public DateTime? nfd_datainclusao { get; private set; }

        public virtual Local local { get; set; }

        protected NfeDestinada()
        {}

        /// <summary>
        /// This constructor takes every value directly. Number, series, model and both dates are
        /// assigned without checks, and the enums are stored as their int values.
        /// </summary>
        public NfeDestinada(string chaveNfe, long localId, long nroNotaFiscal, int serieNotaFiscal, int modeloDocumento, string cpfCnpjEmissor, string nomeEmissor, DateTime dataHoraEmissao, TipoNFe tipoDocumento, decimal valorTotal, DateTime dataHoraAutorizacao, string protocoloAutorizacao, SituacaoNfe situacaoNFe, TipoAmbiente tipoAmbiente)
        {
            SetNfd_ChaveNfe(chaveNfe);
            SetLoc_Id(localId);
            SetNfd_CpfCnpjEmissor(cpfCnpjEmissor);
            SetNfd_NomeEmissor(nomeEmissor);
            this.nfd_numeronf = nroNotaFiscal;
            this.nfd_serienf = serieNotaFiscal;
            this.nfd_modelodocumento = modeloDocumento;
            this.nfd_datahoraemissao = dataHoraEmissao;
            this.nfd_tipodocumento = (int)tipoDocumento;
            this.nfd_datahoraautorizacao = dataHoraAutorizacao;
            SetNfd_ValorTotal(valorTotal);
            SetNfd_Protocolo(protocoloAutorizacao);
            SetNfd_AmbienteEmissao((int)tipoAmbiente);
            SetNfd_SituacaoNfe((int)situacaoNFe);
        }
        
        /// <summary>
        /// Passes loteDistribuicaoDF.Value, the compressed text, to the same loader the string
        /// constructor uses.
        /// </summary>
        public NfeDestinada(long localId, int tipoAmbiente, loteDistDFeInt loteDistribuicaoDF, string tipo)
        {
            SetLoc_Id(localId);
            SetNfd_AmbienteEmissao(tipoAmbiente);
            CarregaDadosNFeDestinada(loteDistribuicaoDF.Value, tipo);
        }

        public NfeDestinada(long localId, int tipoAmbiente, string loteDistribuicaoDF, string tipo)
        {
            SetLoc_Id(localId);
            SetNfd_AmbienteEmissao(tipoAmbiente);
            CarregaDadosNFeDestinada(loteDistribuicaoDF, tipo);
        }

        protected void CarregaDadosNFeDestinada(string DistribuicaoDF, string tipo)
        {
            // The input must be text that ComprimeString.Unzip can read. All later parsing works
            // on the resulting XML.
            string xmlDistribuicaoDF = ComprimeString.Unzip(DistribuicaoDF);

            // The string switch is case-sensitive. Any other tipo leaves every field except local
            // and environment unset.
            switch (tipo)
            {
                case "RESNFE":
                    var resNFe = FuncoesXml.XmlStringParaClasse<MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe.resNFe>(xmlDistribuicaoDF);
                    this.SetNfd_ChaveNfe(resNFe.chNFe);
                    // The CNPJ is used when present, otherwise the CPF. If both are empty,
                    // SetNfd_CpfCnpjEmissor ends in its length-check exception at the latest.
                    if (!string.IsNullOrEmpty(resNFe.CNPJ))
                        this.SetNfd_CpfCnpjEmissor(resNFe.CNPJ);
                    else
                        this.SetNfd_CpfCnpjEmissor(resNFe.CPF);
                    this.SetNfd_NomeEmissor(resNFe.xNome);
                    // Convert.ToDateTime parses with the current culture. Text that carries an
                    // offset becomes a local-time DateTime.
                    this.nfd_datahoraemissao = Convert.ToDateTime(resNFe.dhEmi);
                    this.nfd_tipodocumento = resNFe.tpNF;
                    this.nfd_datahoraautorizacao = Convert.ToDateTime(resNFe.dhRecbto);
                    this.nfd_situacaonfe = resNFe.cSitNFe;
                    this.SetNfd_ValorTotal(resNFe.vNF);
                    this.SetNfd_Protocolo(resNFe.nProt);
                    // Series, number and model are cut from the 44-character access key at
                    // zero-based positions 22–24, 25–33 and 20–21. For a key whose series part is
                    // "001", the stored series is 1. A key shorter than 34 characters makes
                    // Substring throw.
                    this.nfd_serienf = Int32.Parse(resNFe.chNFe.Substring(22, 3));
                    this.nfd_numeronf = Int32.Parse(resNFe.chNFe.Substring(25, 9));
                    this.nfd_modelodocumento = Int32.Parse(resNFe.chNFe.Substring(20, 2));
                    break;

                case "PROCEVENTONFE":
                    var procEventoNFe = FuncoesXml.XmlStringParaClasse<MelbeTro.Domain.Entities.NFe.Servicos.Evento.procEventoNFe>(xmlDistribuicaoDF);

                    // Only event type 110111 is acted on, and it sets the key and situation 3. Any
                    // other event is parsed but changes nothing.
                    if (Convert.ToInt32(procEventoNFe.evento.infEvento.tpEvento) == 110111)
                    {
                        SetNfd_ChaveNfe(procEventoNFe.evento.infEvento.chNFe);
                        SetNfd_SituacaoNfe(3);
                    }
                    break;
            }
        }

        public void SetNfd_ChaveNfe(string chave)
        {
            this.nfd_chavenfe = chave;
        }

        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O código do local não foi informado!");
            loc_id = localId;
        }

        public void SetNfd_CpfCnpjEmissor(string cpfCnpj)
        {
            // Everything below uses the value returned by TextoHelper.RetornaNumeros, and that
            // value, not the argument, is what gets stored.
            cpfCnpj = TextoHelper.RetornaNumeros(cpfCnpj);
            Guard.ParaNullOuEmBranco(cpfCnpj, "O CPF ou CNPJ do emissor da NF-e deve ser informado!");

            // Length alone picks the document kind: 14 builds a CNPJ and 11 a CPF. Each instance
            // is discarded, so only its constructor's effects or exceptions matter. Any other
            // length, such as 12, throws.
            if (cpfCnpj.Length == 14)
                new CNPJ(cpfCnpj);
            else if (cpfCnpj.Length == 11)
                new CPF(cpfCnpj);
            else
                throw new Exception("Numero de caracteres do CNPJ ou CPF inválido!");

            this.nfd_cpfcnpjemissor = cpfCnpj; 
        }

        public void SetNfd_NomeEmissor(string emissor)
        {
            Guard.ParaNullOuEmBranco(emissor, "O nome do emissor da NF-e deve ser informado!");
            nfd_nomeemissor = emissor;
        }

        public void SetNfd_ValorTotal(decimal valor)
        {
            this.nfd_valortotal = valor;
        }

        public void SetNfd_Protocolo(string protocolo)
        {
            Guard.ParaNullOuEmBranco(protocolo, "O número do protocolo de autorização da nota eletrônica deve ser informado!");
            nfd_protocolo = protocolo;
        }

        public void SetNfd_AmbienteEmissao(int ambiente)
        {
            this.nfd_ambienteemissao = ambiente;
        }

        public void SetNfd_ManifestoDestinatario(TipoManifesto tipoManifesto)
        {
            this.nfd_manifestodestinatario = (int)tipoManifesto;
        }

        public void SetNfd_SituacaoNfe(int situacao)
        {
            nfd_situacaonfe = situacao;
        }
    }
}
