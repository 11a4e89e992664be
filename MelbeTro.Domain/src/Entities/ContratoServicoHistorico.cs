/*
 * Data-contract history entry for a service contract: it records a StatusContrato, the acting
 * user, a timestamp and an observation, with navigations to the contract and the user.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Domain.Enuns;
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ContratoServicoHistorico
    {
        [DataMember]
        public long csh_id { get; set; }
        [DataMember]
        public long cts_id { get; set; }
        [DataMember]
        public long usu_id { get; set; }
        [DataMember]
        public StatusContrato csh_status { get; set; }
        [DataMember]
        public DateTime csh_datahora { get; set; }
        [DataMember]
        public string csh_observacao { get; set; }

        public virtual ContratoServico contratoservico { get; set; }
        public virtual Usuario usuario { get; set; }
    }
}
