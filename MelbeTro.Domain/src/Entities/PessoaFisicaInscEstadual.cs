/*
 * Models a state registration of an individual, tying an InscricaoEstadual value object to a
 * person id and an address id, with an active flag. The constructor runs the four Set methods in
 * order, so the same checks guard creation and edits. The registration number must be filled in,
 * and both ids are passed to Guard.ParaIdValido before they are stored.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaFisicaInscEstadual : EntidadeSincro
    {
        /// <summary>
        /// Public key that the constructor leaves at zero.
        /// </summary>
        [DataMember]
        public long pie_id { get; set; }
        [DataMember]
        public InscricaoEstadual pie_inscricaoestadual { get; private set; }
        [DataMember]
        public long pef_id { get; private set; }
        [DataMember]
        public long pee_id { get; private set; }
        [DataMember]
        public bool pie_ativo { get; private set; }
        
        [DataMember]
        public string codigo_integracao { get; set; }

        public virtual PessoaFisica PessoaFisica { get; set; }
        public virtual PessoaEndereco PessoaEndereco { get; set; }

        protected PessoaFisicaInscEstadual()
        {

        }

        public PessoaFisicaInscEstadual(InscricaoEstadual inscricaoEstadual, long idPessoaFisica, long idPessoaEndereco, bool ativo)
        {
            SetPie_inscricaoEstadual(inscricaoEstadual);
            SetPef_id(idPessoaFisica);
            SetPee_id(idPessoaEndereco);
            SetPie_ativo(ativo);
        }

        /// <summary>
        /// The guard inspects only NumeroInscricaoEstadual, so it reads the property off the
        /// argument before anything is stored; the whole value object is then kept.
        /// </summary>
        public void SetPie_inscricaoEstadual(InscricaoEstadual inscricaoEstadual)
        {
            Guard.ParaNullOuEmBranco(inscricaoEstadual.NumeroInscricaoEstadual, "A inscrição estadual deve ser informada!");
            pie_inscricaoestadual = inscricaoEstadual;
        }

        public void SetPef_id(long idPessoaFisica)
        {
            Guard.ParaIdValido(idPessoaFisica, "O código da pessoa física é inválido!");
            pef_id = idPessoaFisica;
        }

        /// <summary>
        /// The address id is checked like the person id, but nothing here confirms the address
        /// belongs to the same person.
        /// </summary>
        public void SetPee_id(long idPessoaEndereco)
        {
            Guard.ParaIdValido(idPessoaEndereco, "O código do endereço da pessoa é inválido!");
            pee_id = idPessoaEndereco;
        }

        public void SetPie_ativo(bool ativo)
        {
            pie_ativo = ativo;
        }
    }    
}
