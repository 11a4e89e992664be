using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela que armazena as informações dos lotes de impressão dos boletos.
    /// </summary>
    [DataContract]
    public class RemessaBoleto
    {
        #region Propriedades

        /// <summary>
        /// Codigo do Lote de Remessa dos boletos exemplo: "0000000001".
        /// </summary>
        [DataMember]
        public Int64 rem_id { get; set; }

        /// <summary>
        /// Codigo do Local pertecente ao lote gerado.
        /// </summary>
        [DataMember]
        public Int64 loc_id { get; private set; }

        /// <summary>
        /// Codigo do Banco de onde pertence o boleto.
        /// </summary>
        [DataMember]
        public String ban_id { get; private set; }

        /// <summary>
        /// Codigo do usuario que imprimiu o lote de boletos.
        /// </summary>
        [DataMember]
        public Int64 usu_id { get; private set; }

        /// <summary>
        /// Armazena a informação da Sequencia Arquivo Retorno
        /// </summary>
        [DataMember]
        public Int32 rem_sequencia { get; private set; }

        /// <summary>
        /// armazena a informação da data de geração do boleto.
        /// </summary>
        [DataMember]
        public DateTime rem_datageracao { get; private set; }

        /// <summary>
        /// Armazena o nome do arquivo  2ª Opção de Layout Remessa 400
        /// </summary>
        [DataMember]
        public String rem_nomearquivoremessa { get; private set; }

        /// <summary>
        /// Padrão que será gerado o arquivo, Layout CNAB400 ou Layout CNAB240 .
        /// </summary>
        [DataMember]
        public Int32 rem_padraoarquivoremessa { get; private set; }

        /// <summary>
        /// Valor total da remessa gerada.
        /// </summary>
        [DataMember]
        public decimal rem_valortotal { get; private set; }

        /// <summary>
        /// quantidade de boletos gerados nesta remessa.
        /// </summary>
        [DataMember]
        public Int32 rem_qtdeboletos { get; private set; }

        #endregion

        #region Referências

        public virtual Local Local { get; set; }
        public virtual Banco Banco { get; set; }
        public virtual Usuario Usuario { get; set; }

        #endregion

        #region Construtores

        protected RemessaBoleto() { }

        /// <summary>
        /// No setter in this class checks its value, so a zero id, a null bank code, a negative
        /// total or a zero count are all stored.
        /// </summary>
        public RemessaBoleto(Int64 idLocal, string idBanco, Int64 idUsuario, Int32 sequenciaRemessa,
                DateTime dataGeracao, string nomeArquivoRemessa, PadraoArquivoRemessa padraoArquivoremessa,
                decimal valorTotalRemessa, Int32 quantidadeBoletos)
        {
            SetLoc_id(idLocal);
            SetBan_id(idBanco);
            SetUsu_id(idUsuario);
            SetRem_sequencia(sequenciaRemessa);
            SetRem_dataGeracao(dataGeracao);
            SetRem_nomeArquivoRemessa(nomeArquivoRemessa);
            // The enum is stored as its int value, so the number assigned to each
            // PadraoArquivoRemessa member is what gets saved.
            SetRem_padraoArquivoRemessa(padraoArquivoremessa);
            SetRem_valorTotal(valorTotalRemessa);
            SetRem_qtdeBoletos(quantidadeBoletos);
        }

        #endregion

        #region Métodos

        public void SetLoc_id(Int64 idLocal)
        {
            loc_id = idLocal;
        }

        /// <summary>
        /// The bank id is a string, unlike the other ids, and is kept without trimming or
        /// validation.
        /// </summary>
        public void SetBan_id(string idBanco)
        {
            ban_id = idBanco;
        }

        public void SetUsu_id(long idUsuario)
        {
            usu_id = idUsuario;
        }

        /// <summary>
        /// The sequence is stored as given, with no check for uniqueness or ordering.
        /// </summary>
        public void SetRem_sequencia(int sequenciaRemessa)
        {
            rem_sequencia = sequenciaRemessa;
        }

        public void SetRem_dataGeracao(DateTime dataGeracao)
        {
            rem_datageracao = dataGeracao;
        }

        public void SetRem_nomeArquivoRemessa(string nomeArquivoRemessa)
        {
            rem_nomearquivoremessa = nomeArquivoRemessa;
        }

        public void SetRem_padraoArquivoRemessa(PadraoArquivoRemessa padraoArquivoremessa)
        {
            rem_padraoarquivoremessa = (int)padraoArquivoremessa;
        }

        /// <summary>
        /// The total is not compared with rem_qtdeboletos or with any boletos, so keeping the two
        /// consistent is up to the caller.
        /// </summary>
        public void SetRem_valorTotal(decimal valorTotalRemessa)
        {
            rem_valortotal = valorTotalRemessa;
        }

        public void SetRem_qtdeBoletos(int quantidadeBoletos)
        {
            rem_qtdeboletos = quantidadeBoletos;
        }

        #endregion
    }
}
