/*
 * Links a CST code to an IPI classification by storing two string keys. The constructor and the
 * setters check each key with Guard.ParaNullOuEmBranco before assigning it. The two virtual
 * references are filled by Entity Framework when it loads the row.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class EnquadramentoIpiCst
    {
        /// <summary>
        /// Numeric key with a public setter and no validation.
        /// </summary>
        [DataMember]
        public int eic_id { get; set; }

        [DataMember]
        public string cip_id { get; private set; }

        /// <summary>
        /// A string with the same name and type as EnquadramentoIpi.cei_id, which the
        /// EnquadramentoIpi reference follows.
        /// </summary>
        [DataMember]
        public string cei_id { get; private set; }
        

        //Referências
        public virtual CstIpiNcm CstIpiNcm { get; set; }

        public virtual EnquadramentoIpi EnquadramentoIpi { get; set; }
        

        //Mapeamentos entity
        protected EnquadramentoIpiCst() { }

        //Método Construtor.
        public EnquadramentoIpiCst(string idCstIpiNcm, string idEnquadramentoIpi)
        {
            this.SetCip_id(idCstIpiNcm);
            this.SetCei_id(idEnquadramentoIpi);
        }

        //Método Responsavel por Atribuir o Código da Tabela C.S.T
        public void SetCip_id(string idCstIpiNcm)
        {
            Guard.ParaNullOuEmBranco(idCstIpiNcm, "O código da tabela C.S.T para classe de Ipi deve ser informado!");
            this.cip_id = idCstIpiNcm;
        }

        //Método Responsavel por Atribuir o Enquadramento do Ipi
        public void SetCei_id(string idEnquadramentoIpi)
        {
            Guard.ParaNullOuEmBranco(idEnquadramentoIpi, "O enquadramento do Ipi deve ser informado!");
            this.cei_id = idEnquadramentoIpi;
        }
    }
}
