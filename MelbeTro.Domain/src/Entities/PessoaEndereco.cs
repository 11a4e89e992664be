/*
 * Models one address of a person as a data-contract entity that links a person, an address type
 * and a street-in-city record by numeric ids, with free-text details and coordinates. The public
 * constructor sends each argument through its Set method, so creation and later edits run the same
 * checks. Only the three ids are checked, each through Guard.ParaIdValido before its field is
 * assigned; every other value is stored as given, null included.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaEndereco : EntidadeSincro
    {
        /// <summary>
        /// Key with a public setter; the constructor never assigns it, so a new instance starts
        /// with zero here.
        /// </summary>
        [DataMember]
        public long pee_id { get; set; }
        [DataMember]
        public int tpe_id { get; private set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public int lcd_id { get; private set; }
        [DataMember]
        public string pee_complemento { get; private set; }
        [DataMember]
        public string pee_localreferencia { get; private set; }
        [DataMember]
        public bool pee_ativo { get; private set; }
        [DataMember]
        public bool pee_enderecoprincipal { get; private set; }
        [DataMember]
        public string pee_numero { get; private set; }
        [DataMember]
        public string pee_latitude { get; private set; }
        [DataMember]
        public string pee_longitude { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }
        /// <summary>
        /// These virtual references carry no DataMember attribute, so a data-contract serializer
        /// sends only the ids, and nothing here keeps the two in step.
        /// </summary>
        public virtual TipoEndereco TipoEndereco { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual LogradouroCidade LogradouroCidade { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaFisicaInscEstadual> PessoasFisicasInscEstaduais { get; set; }

        /// <summary>
        /// Leaves every property at its default and runs no guard; being protected, it forces
        /// outside code through the validating constructor.
        /// </summary>
        protected PessoaEndereco()
        {

        }

        /// <summary>
        /// If a guard throws, no instance is returned and the setters after the failing one never
        /// run.
        /// </summary>
        public PessoaEndereco(int idTipoEndereco, long idPessoa, int idLogradouroCidade, string complementoEndereco, string localReferencia,
            bool enderecoAtivo, bool enderecoPrincipal, string numeroEndereco, string latitudeEndereco, string longitudeEndereco)
        {
            SetTpe_id(idTipoEndereco);
            SetPes_id(idPessoa);
            SetLcd_id(idLogradouroCidade);
            SetPee_complemento(complementoEndereco);
            SetPee_localReferencia(localReferencia);
            SetPee_ativo(enderecoAtivo);
            SetPee_enderecoPrincipal(enderecoPrincipal);
            SetPee_numero(numeroEndereco);
            SetPee_latitude(latitudeEndereco);
            SetPee_longitude(longitudeEndereco);
        }

        /// <summary>
        /// The field is assigned only after Guard.ParaIdValido returns, so a rejected id leaves the
        /// previous tpe_id in place.
        /// </summary>
        public void SetTpe_id(int idTipoEndereco)
        {
            Guard.ParaIdValido(idTipoEndereco, "O código do tipo de endereço é inválido!");
            tpe_id = idTipoEndereco;
        }

        public void SetPes_id(long idPessoa)
        {
            Guard.ParaIdValido(idPessoa, "O código da pessoa é inválido!");
            pes_id = idPessoa;
        }

        public void SetLcd_id(int idLogradouroCidade)
        {
            Guard.ParaIdValido(idLogradouroCidade, "O código do logradouro da cidade é inválido!");
            lcd_id = idLogradouroCidade;
        }

        /// <summary>
        /// From here on the setters accept any string or flag, with no length, format or null
        /// check.
        /// </summary>
        public void SetPee_complemento(string complementoEndereco)
        {
            pee_complemento = complementoEndereco;
        }

        public void SetPee_localReferencia(string localReferencia)
        {
            pee_localreferencia = localReferencia;
        }

        public void SetPee_ativo(bool enderecoAtivo)
        {
            pee_ativo = enderecoAtivo;
        }

        public void SetPee_enderecoPrincipal(bool enderecoPrincipal)
        {
            pee_enderecoprincipal = enderecoPrincipal;
        }

        public void SetPee_numero(string numeroEndereco)
        {
            pee_numero = numeroEndereco;
        }

        /// <summary>
        /// Coordinates are kept as raw strings; nothing here parses them or checks their range.
        /// </summary>
        public void SetPee_latitude(string latitudeEndereco)
        {
            pee_latitude = latitudeEndereco;
        }

        public void SetPee_longitude(string longitudeEndereco)
        {
            pee_longitude = longitudeEndereco;
        }
    }
}
