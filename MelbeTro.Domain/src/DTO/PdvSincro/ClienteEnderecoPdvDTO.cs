/*
 * Customer address record shaped for DataContractSerializer, which honors [DataMember] on private
 * members, so these values are read and written through serialization only.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    [DataContract]
    public class ClienteEnderecoPdvDTO
    {
        /// <summary>
        /// Private, so code outside this class cannot read or set it. Without an Order value,
        /// members serialize alphabetically rather than in declaration order.
        /// </summary>
        [DataMember]
        private int cli_id { get; set; }
        
        [DataMember]
        private int tpe_id { get; set; }

        [DataMember]
        private int pse_id { get; set; }
        
        [DataMember]
        private string pee_cep { get; set; }
        
        [DataMember]
        private string pee_cidade { get; set; }
        
        [DataMember]
        private string pee_bairro { get; set; }
        
        [DataMember]
        private string pee_endereco { get; set; }
        
        [DataMember]
        private string pee_numero { get; set; }
        
        [DataMember]
        private string pee_complemento { get; set; }
        
        [DataMember]
        private string pee_referencia { get; set; }
    }
}
