/*
 * Links a client to a natural person authorized on that client, with an active flag, an optional
 * kinship degree and an optional digital code. It also records when the link was created. The
 * constructor routes each value through its setter. None of the setters validate, so zero ids, a
 * null kinship degree and a null code are stored as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaAutorizada : EntidadeSincro
    {
        [DataMember]
        public long pea_id { get; set; }
        [DataMember]
        public long cli_id { get; private set; }
        [DataMember]
        public long pef_id { get; private set; }
        [DataMember]
        public bool pea_ativo { get; private set; }
        [DataMember]
        public long? grp_id { get; private set; }
        [DataMember]
        public string pea_codigodigital { get; private set; }
        [DataMember]
        public System.DateTime pea_datainclusao { get; private set; }
        public virtual Cliente Cliente { get; set; }
        public virtual PessoaFisica PessoaFisica { get; set; }
        public virtual GrauParentesco GrauParentesco { get; set; }

        ////Coleção para Relacionamento

        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }

        /// <summary>
        /// Public and empty: instances made this way skip every setter and leave pea_datainclusao
        /// at DateTime's default value.
        /// </summary>
        public PessoaAutorizada(){}

        public PessoaAutorizada(long codigoCliente, long codigoPessoaFisica, bool autorizado, long? codigoGrauParentesco, string codigoDigital = null)
        {
            SetCli_id(codigoCliente);
            SetPef_id(codigoPessoaFisica);
            SetPea_Ativo(autorizado);
            SetGrp_Id(codigoGrauParentesco);
            SetPea_codigodigital(codigoDigital);
            // The inclusion time comes from the local clock at construction. No setter exists for
            // it, so afterwards it changes only through serialization.
            pea_datainclusao = System.DateTime.Now.ToLocalTime();
        }
        /// <summary>
        /// Stores the client id with no Guard check, unlike the id setters on the other entities.
        /// </summary>
        public void SetCli_id(long codigoCliente)
        {
            cli_id = codigoCliente;
        }
        public void SetPef_id(long codigoPF)
        {
            pef_id = codigoPF;
        }
        public void SetPea_Ativo(bool ativo)
        {
            pea_ativo = ativo;
        }
        public void SetGrp_Id(long? codigoGrauParentesco)
        {
            grp_id = codigoGrauParentesco;
        }
        public void SetPea_codigodigital(string codigo)
        {
            pea_codigodigital = codigo;
        }
    }
}
