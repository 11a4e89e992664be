/*
 * Holds one service entry tied to a Pedido through ped_id, with optional ids beside
 * EquipamentoCliente, TipoUrgencia, TipoServico and Funcionario navigations and three description
 * strings. No navigation carries DataMember, so only ids and text are serialized, and every setter
 * except that of ors_id is private.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemServicoEquipamento
    {
        [DataMember]
        public long ors_id { get; set; }
        /// <summary>
        /// A non-nullable long, so it always holds a number, 0 if never set. The four ids below are
        /// nullable and may be absent.
        /// </summary>
        [DataMember]
        public long ped_id { get; private set; }
        [DataMember]
        public long? tse_id { get; private set; }
        [DataMember]
        public long? eqp_id { get; private set; }
        [DataMember]
        public long? tpu_id { get; private set; }
        [DataMember]
        public long? fun_id { get; private set; }
        [DataMember]
        public string ors_descricaoproblema { get; private set; }
        [DataMember]
        public string ors_descricaoservico { get; private set; }
        [DataMember]
        public string ors_descricaocessorio { get; private set; }

        //Virtual
        public virtual EquipamentoCliente EquipamentoCliente { get; set; }
        public virtual TipoUrgencia TipoUrgencia { get; set; }
        public virtual Pedido Pedido { get; set; }
        public virtual TipoServico TipoServico { get; set; }
        public virtual Funcionario Funcionario { get; set; }

        //Construtor
        protected OrdemServicoEquipamento() { }
    }
}
