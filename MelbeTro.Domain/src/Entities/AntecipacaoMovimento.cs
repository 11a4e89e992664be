/*
 * Records one settlement against an AntecipacaoClienteFornecedor, linked to the parent through
 * acf_id. It holds a settlement date, an amount and an optional invoice. The constructor routes
 * values through the setters, so the parent id passes Guard.ParaIdValido and the amount passes
 * Guard.ParaValorValido. The movement is then marked as not reversed.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AntecipacaoMovimento : EntidadeSincro
    {
        #region [PROPRIEDADES]

        [DataMember]
        public long anm_id { get; private set; }
        [DataMember]
        public long acf_id { get; private set; }
        [DataMember]
        public DateTime anm_dataquitacao { get; private set; }
        [DataMember]
        public decimal anm_valor { get; private set; }
        [DataMember]
        public long? ntf_id { get; private set; }
        /// <summary>
        /// Publicly settable, like acf_estornado on the parent, so reversal is marked by assigning
        /// this property rather than through a Set method.
        /// </summary>
        [DataMember]
        public bool anm_estornado { get; set; }
        /// <summary>
        /// Has a private setter and no Set method in this class, so the constructor leaves it null.
        /// </summary>
        [DataMember]
        public string anm_observacao { get; private set; }

        public virtual AntecipacaoClienteFornecedor AntecipacaoClienteFornecedor { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }

        #endregion

        #region [Construtores]

        protected AntecipacaoMovimento()
        {

        }

        public AntecipacaoMovimento(long idAntecipacao, DateTime dataQuitacao, decimal valorQuitacao, long? idNotaFiscal)
        {
            SetAcf_Id(idAntecipacao);
            SetAnm_DataQuitacao(dataQuitacao);
            SetAnm_Valor(valorQuitacao);
            SetNtf_Id(idNotaFiscal);

            // Explicitly starts every new settlement as not reversed.
            this.anm_estornado = false;
        }

        #endregion

        #region [Metodos]

        public void SetAcf_Id(long idAntecipacao)
        {
            Guard.ParaIdValido(idAntecipacao, "O ID da Antecipacao não foi informado");
            this.acf_id = idAntecipacao;
        }

        public void SetAnm_DataQuitacao(DateTime dataQuitacao)
        {
            this.anm_dataquitacao = dataQuitacao;
        }

        public void SetAnm_Valor(decimal valor)
        {
            Guard.ParaValorValido(valor, "O valor da quitacao não foi informado");
            this.anm_valor = valor;
        }

        public void SetNtf_Id(long? codigoNotaFiscal)
        {
            this.ntf_id = codigoNotaFiscal;
        }

        #endregion
    }
}
