/*
 * Data-contract restriction record on a client, extending EntidadeSincro. It holds type and level
 * enums, a start date, active and automatic flags, an observation and the creating user. It also
 * has a release part (reason, date and user) whose nullable fields can stay empty.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ClienteRestricao : EntidadeSincro
    {
        [DataMember]
        public long clr_id { get; set; }
        /// <summary>
        /// From here down every setter is private, so only code inside this class or
        /// reflection-based mappers and serializers can assign them; clr_id alone stays publicly
        /// settable.
        /// </summary>
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public long cli_id { get; private set; }
        [DataMember]
        public TipoRestricaoCliente clr_tipo { get; private set; }
        [DataMember]
        public NivelRestricaoCliente clr_nivel { get; private set; }
        [DataMember]
        public DateTime clr_datainicio { get; private set; }
        [DataMember]
        public Boolean clr_ativo { get; private set; }
        [DataMember]
        public Boolean clr_automatico { get; private set; }
        [DataMember]
        public String clr_observacao { get; private set; }
        [DataMember]
        public long? usu_id { get; private set; }
        [DataMember]
        public String clr_motivobaixa { get; private set; }
        [DataMember]
        public DateTime? clr_databaixa { get; private set; }
        [DataMember]
        public long? usu_idbaixa { get; private set; }


        //Navigations
        public virtual Empresa Empresa { get; set; }
        public virtual Cliente Cliente { get; set; }
        public virtual Usuario Usuario { get; set; }
        public virtual Usuario UsuarioBaixa { get; set; }
    }
}
