/*
 * Represents a driver as a Pessoa reference (pes_id) with an active flag and a free-text
 * observation. Only the person id is checked, with Guard.ParaIdValido. The constructor applies
 * that check first, then sets the flag and the observation.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Motorista
    {
        [DataMember]
        public long mot_id { get; set; }

        [DataMember]
        public int pes_id { get; private set; }

        [DataMember]
        public bool mot_ativo { get; private set; }

        [DataMember]
        public string mot_observacao { get; private set; }

        public virtual Pessoa Pessoa { get; set; }

        /// <summary>
        /// Navigation collection of CteContratacaoFrete rows. Like Pessoa, it has no DataMember and
        /// stays out of serialization.
        /// </summary>
        public virtual ICollection<CteContratacaoFrete> CteContratacaoFrete { get; set; }

        // construtor para o EF
        protected Motorista()
        { }

        public Motorista(int idPessoa, bool motoristaAtivo, string observacao)
        {
            SetPes_id(idPessoa);
            SetMot_ativo(motoristaAtivo);
            SetMot_observacao(observacao);
        }

        public void SetPes_id(int idPessoa)
        {
            Guard.ParaIdValido(idPessoa, "O código da pessoa deve ser informado!");

            pes_id = idPessoa;
        }

        public void SetMot_ativo(bool motoristaAtivo)
        {
            mot_ativo = motoristaAtivo;
        }

        public void SetMot_observacao(string observacao)
        {
            // The observation has no check, so null or empty text is stored as given.
            mot_observacao = observacao;
        }
    }
}
