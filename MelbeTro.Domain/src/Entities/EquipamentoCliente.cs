/*
 * Stores a customer's piece of equipment with its type, optional brand and model, an
 * identification string with its kind, an active flag and two secret fields. It also lists the
 * service orders that reference it. Only eqp_id has a public setter and the sole constructor is
 * protected, so other code can read the values but cannot build or edit one through this class.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class EquipamentoCliente
    {
        [DataMember]
        public Int64 eqp_id { get; set; }

        [DataMember]
        public Int64 cli_id { get; private set; }

        [DataMember]
        public Int64 teq_id { get; private set; }

        /// <summary>
        /// These ids are nullable, so brand and model may be absent, while cli_id and teq_id are
        /// non-nullable and always hold a value.
        /// </summary>
        [DataMember]
        public Int64? mar_id { get; private set; }

        [DataMember]
        public Int64? meq_id { get; private set; }

        [DataMember]
        public string eqp_descricao { get; private set; }

        [DataMember]
        public string eqp_identificacao { get; private set; }

        [DataMember]
        public int eqp_tipoidentificacao { get; private set; }

        [DataMember]
        public bool eqp_ativo { get; private set; }

        [DataMember]
        public string eqp_senhapin { get; private set; }

        [DataMember]
        public long? eqp_senhatouch { get; private set; }

        public virtual Marca Marca { get; set; }
        public virtual ModeloEquipamento ModeloEquipamento { get; set; }
        public virtual TipoEquipamento TipoEquipamento { get; set; }
        public virtual Cliente Cliente { get; set; }
        public virtual ICollection<OrdemServicoEquipamento> OrdemServico { get; set; }

        protected EquipamentoCliente() { }
    }
}
