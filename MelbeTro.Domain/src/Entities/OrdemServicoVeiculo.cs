/*
 * Holds one service entry tied to a Pedido through ped_id, with optional ids, an orv_placa string,
 * an optional long orv_kmatual and two descriptions. VeiculoCliente is serialized with the entry;
 * the other four navigations are not.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemServicoVeiculo
    {
        [DataMember]
        public long orv_id { get; set; }
        /// <summary>
        /// Always holds a number, while the next four ids are nullable.
        /// </summary>
        [DataMember]
        public long ped_id { get; private set; }
        [DataMember]
        public long? tse_id { get; private set; }
        [DataMember]
        public long? vec_id { get; private set; }
        [DataMember]
        public long? tpu_id { get; private set; }
        [DataMember]
        public long? fun_id { get; private set; }
        /// <summary>
        /// Stored as text on the entry itself, apart from vec_id; nothing here keeps the two in
        /// step.
        /// </summary>
        [DataMember]
        public string orv_placa { get; private set; }
        /// <summary>
        /// Nullable, so null and 0 stay distinct.
        /// </summary>
        [DataMember]
        public long? orv_kmatual { get; private set; }
        [DataMember]
        public string orv_descricaoproblema { get; private set; }
        [DataMember]
        public string orv_descricaoservico { get; private set; }

        //Virtual
        [DataMember]
        public virtual VeiculoCliente VeiculoCliente { get; set; }
        public virtual TipoUrgencia TipoUrgencia { get; set; }
        public virtual Pedido Pedido { get; set; }
        public virtual TipoServico TipoServico { get; set; }
        public virtual Funcionario Funcionario { get; set; }

        //Construtor
        protected OrdemServicoVeiculo() { }
    }
}
