/*
 * Holds an IPI classification as a string code plus a description, both with private setters. The
 * public constructor calls both setters, and each checks its value with Guard.ParaNullOuEmBranco
 * before storing it, so new instances and later edits pass the same check.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class EnquadramentoIpi
    {
        /// <summary>
        /// The key is a string, not a number; other entities refer to it by the same string.
        /// </summary>
        [DataMember]
        public string cei_id { get; private set; } 

        [DataMember]
        public string cei_descricao { get; private set; }


        //Mapeamentos entity
        protected EnquadramentoIpi() { }

        //Método Construtor.
        public EnquadramentoIpi(string idEnquadramentoIpi, string descricaoEnquadramentoIpi)
        {
            this.SetCei_id(idEnquadramentoIpi);
            this.SetCei_descricao(descricaoEnquadramentoIpi);
        }

        //Método Responsavel por Atribuir o Enquadramento
        public void SetCei_id(string idEnquadramentoIpi)
        {
            Guard.ParaNullOuEmBranco(idEnquadramentoIpi, "O enquadramento do Ipi deve ser informado!");
            this.cei_id = idEnquadramentoIpi;
        }

        //Método Responsavel por Atribuir a Descrição 
        public void SetCei_descricao(string descricaoEnquadramentoIpi)
        {
            Guard.ParaNullOuEmBranco(descricaoEnquadramentoIpi, "A descrição deve ser informada!");
            this.cei_descricao = descricaoEnquadramentoIpi;
        }
    }
}
