/*
 * Records a dated contact note against a payment installment, identified by prc_id. The public
 * constructor sends every value through its Set method. The installment id is checked with
 * Guard.ParaIdValido, and the description and contact name are checked with
 * Guard.ParaNullOuEmBranco before being stored. The date and time is kept as given. Because the
 * data properties have private setters, later changes must go through the same Set methods.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OcorrenciaParcela : EntidadeSincro
    {
        [DataMember]
        public long ocp_id { get; set; }

        [DataMember]
        public long prc_id { get; private set; }

        [DataMember]
        public DateTime ocp_datahora { get; private set; }

        [DataMember]
        public string ocp_ocorrencia { get; private set; }

        [DataMember]
        public string ocp_nomecontato { get; private set; }

        public virtual Parcela Parcela { get; set; }

        /// <summary>
        /// Runs none of the Set methods, so an instance made this way keeps default values and
        /// skips every Guard check.
        /// </summary>
        protected OcorrenciaParcela() { }

        public OcorrenciaParcela(long idParcela, DateTime dataHora, string ocorrencia, string nomeContato)
        {
            SetPrc_Id(idParcela);
            SetOcp_DataHora(dataHora);
            SetOcp_Ocorrencia(ocorrencia);
            SetOcp_NomeContato(nomeContato);
        }

        public void SetPrc_Id(long idParcela)
        {
            Guard.ParaIdValido(idParcela, "O código da parcela não foi informado!");
            prc_id = idParcela;
        }

        public void SetOcp_DataHora(DateTime datahora)
        {
            ocp_datahora = datahora;
        }

        public void SetOcp_Ocorrencia(string ocorrencia)
        {
            Guard.ParaNullOuEmBranco(ocorrencia, "A descrição da ocorrência não foi informada!");
            ocp_ocorrencia = ocorrencia;
        }

        public void SetOcp_NomeContato(string nomeContato)
        {
            Guard.ParaNullOuEmBranco(nomeContato, "O nome do contato não foi informado!");
            ocp_nomecontato = nomeContato;
        }
    }
}
