using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Instrução de cobrança de boleto de um banco (código e descrição do banco).
    /// </summary>
    [DataContract]
    public class InstrucaoBoleto : EntidadeSincro
    {
        [DataMember]
        public long isp_id { get; set; }
        [DataMember]
        public string ban_id { get; set; }
        [DataMember]
        public string isp_codigo { get; set; }
        [DataMember]
        public string isp_descricao { get; set; }

        public virtual Banco Banco { get; set; }
    }
}
