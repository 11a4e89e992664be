/*
 * Represents a service item under a service group, with a description, an optional active flag and
 * a code. The public constructor requires and checks only the group id and the description.
 * csv_ativo and csv_codigo start null because no method in the class assigns them.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ServicoLc116 : EntidadeSincro
    {
        [DataMember]
        public int csv_id { get; set; }
        [DataMember]
        public int gsv_id { get; private set; }
        [DataMember]
        public string csv_descricao { get; private set; }
        [DataMember]
        public bool? csv_ativo { get; private set; }
        [DataMember]
        public string csv_codigo { get; private set; }
        public virtual GrupoServicoLc116 GrupoServicoLc116 { get; set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        protected ServicoLc116() { }

        public ServicoLc116(int grupoServicoId, string servicoDescricaoLeiComplementar)
        {
            SetCsv_GrupoServicoId(grupoServicoId);
            SetCsv_ServicoDescricaoLeiComplementar(servicoDescricaoLeiComplementar);
        }

        public void SetCsv_GrupoServicoId(int grupoServicoId)
        {
            // The guard receives an int here, matching the int type of gsv_id and of this entity's
            // key.
            Guard.ParaIdValido(grupoServicoId, "ID do grupo de serviço é inválido !");
            gsv_id = grupoServicoId;
        }
        public void SetCsv_ServicoDescricaoLeiComplementar(string servicoDescricaoLeiComplementar)
        {
            Guard.ParaNullOuEmBranco(servicoDescricaoLeiComplementar, "Descrição da lei complementar de serviço não foi informada !");
            csv_descricao = servicoDescricaoLeiComplementar;
        }
    }
}
