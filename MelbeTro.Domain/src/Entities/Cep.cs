/*
 * Associates a postal code value object with a city id, and holds collections of street-city
 * links, CTe authors and invoice delivery records.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Cep : EntidadeSincro
    {
        [DataMember]
        public int cep_id { get; set; }
        [DataMember]
        public CEP cep_cep { get; private set; }
        [DataMember]
        public int cid_id { get; private set; }

        public virtual Cidade Cidade { get; set; }
        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }
        public virtual ICollection<CteAutores> Cteautores { get; set; }
        public virtual ICollection<NotaFiscalEntrega> NotasFiscaiEntrega { get; set; }
        protected Cep() { }


        public Cep(CEP cep, int cidadeId)
        {
            SetCep_Cep(cep);
            SetCid_Id(cidadeId);
        }

        public void SetCep_Cep(CEP cep)
        {
            // The CEP value is copied into a local and assigned with no guard, so whatever CEP is
            // passed becomes cep_cep.
            CEP cep_obj = cep;
            cep_cep = cep_obj;
        }

        public void SetCid_Id(int cidadeId)
        {
            // Only the city id is validated in this class, through Guard.ParaIdValido, before it
            // is stored.
            Guard.ParaIdValido(cidadeId, "O ID da cidade é inválido!");
            cid_id = cidadeId;
        }
    }
}
