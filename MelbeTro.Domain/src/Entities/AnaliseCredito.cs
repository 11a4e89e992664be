/*
 * Credit-analysis record for a client. The constructor assigns client id, inclusion date and
 * credit limit directly, with no validation. Validity date, net income, calculated and approved
 * limits and the note are plain public properties that are filled separately.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    public class AnaliseCredito : EntidadeSincro
    {
        /// <summary>
        /// Public and empty, so an instance can exist with cli_id 0 and a default date until the
        /// Set methods are called.
        /// </summary>
        public AnaliseCredito()
        {
        }

        public AnaliseCredito(long cli_id, DateTime dataInclusao, decimal? valorlimitecredito)
        {
            this.cli_id = cli_id;
            this.anc_datainclusao = dataInclusao;
            this.anc_valorlimitecredito = valorlimitecredito;
        }

        #region [PROPRIEDADES]

        [DataMember]
        public long anc_id { get; private set; }
        [DataMember]
        public long cli_id { get; private set; }
        [DataMember]
        public DateTime anc_datainclusao { get; private set; }
        /// <summary>
        /// Nullable: passing null to the constructor or to SetAnc_valorlimitecredito stores no
        /// limit, which differs from a limit of zero.
        /// </summary>
        [DataMember]
        public decimal? anc_valorlimitecredito { get; private set; }
        [DataMember]
        public DateTime? anc_datavalidade { get; set; }
        [DataMember]
        public decimal? anc_rendaliquida { get; set; }
        [DataMember]
        public decimal? anc_valorlimitecalculado { get; set; }
        [DataMember]
        public decimal? anc_valorlimiteaprovado { get; set; }
        [DataMember]
        public string anc_observacao { get; set; }

        public virtual Cliente Cliente { get; set; }

        #endregion

        #region [METODOS]

        public void SetCli_id(long cli_id)
        {
            this.cli_id = cli_id;
        }

        public void SetData_inclusao(DateTime data)
        {
            this.anc_datainclusao = data;
        }

        public void SetAnc_valorlimitecredito(decimal? limite)
        {
            this.anc_valorlimitecredito = limite;
        }
        #endregion
    }
}
