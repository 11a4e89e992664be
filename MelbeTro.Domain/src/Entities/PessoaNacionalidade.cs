/*
 * Records a nationality of an individual, linking a country id and a person id with an optional
 * entry date, a note and a naturalized flag. The constructor routes each argument through its Set
 * method. Both ids pass through Guard.ParaIdValido before they are stored, and the remaining
 * fields are kept as given.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaNacionalidade : EntidadeSincro
    {
        /// <summary>
        /// Public key the constructor leaves at zero.
        /// </summary>
        [DataMember]
        public long pen_id { get; set; }
        [DataMember]
        public int pse_id { get; private set; }
        [DataMember]
        public long pef_id { get; private set; }
        [DataMember]
        public DateTime? pen_dataentradapais { get; private set; }
        [DataMember]
        public string pen_observacao { get; private set; }
        [DataMember]
        public bool pen_naturalizadobrasil { get; private set; }

        /// <summary>
        /// Navigation properties are not data members, so only the ids pse_id and pef_id are
        /// serialized.
        /// </summary>
        public virtual Pais Pais { get; set; }
        public virtual PessoaFisica PessoaFisica { get; set; }

        /// <summary>
        /// Skips all guards and leaves defaults; protected so callers use the checked constructor.
        /// </summary>
        protected PessoaNacionalidade()
        {

        }

        public PessoaNacionalidade(int idPais, long idPessoaFisica, DateTime? dataEntradaPais, string observacao, bool naturalizadoBrasil)
        {
            SetPse_id(idPais);
            SetPef_id(idPessoaFisica);
            SetPen_dataEntradaPais(dataEntradaPais);
            SetPen_observacao(observacao);
            SetPen_naturalizadoBrasil(naturalizadoBrasil);
        }

        public void SetPse_id(int idPais)
        {
            Guard.ParaIdValido(idPais, "O código do país é inválido!");
            pse_id = idPais;
        }

        public void SetPef_id(long idPessoaFisica)
        {
            Guard.ParaIdValido(idPessoaFisica, "O código da pessoa física é inválido!");
            pef_id = idPessoaFisica;
        }

        /// <summary>
        /// A null entry date is allowed and stored as null, and the note may be empty or null.
        /// </summary>
        public void SetPen_dataEntradaPais(DateTime? dataEntradaPais)
        {
            pen_dataentradapais = dataEntradaPais;
        }

        public void SetPen_observacao(string observacao)
        {
            pen_observacao = observacao;
        }

        public void SetPen_naturalizadoBrasil(bool naturalizadoBrasil)
        {
            pen_naturalizadobrasil = naturalizadoBrasil;
        }
    }
}
