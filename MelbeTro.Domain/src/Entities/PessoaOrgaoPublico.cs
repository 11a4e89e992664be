/*
 * Models a public body attached to a company, holding its name, contact data, address fields and
 * coordinates. It does not derive from EntidadeSincro, unlike the person entities beside it. The
 * constructor sends every argument through its Set method, but only the company id and the name
 * are guarded; the Email and CEP value objects and every other string are stored as passed.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
     [DataContract]
     public class PessoaOrgaoPublico
    {
        /// <summary>
        /// The key has a private setter and no Set method, so code outside the class cannot assign
        /// it, and the constructor leaves it at zero.
        /// </summary>
        [DataMember]
        public long pop_id { get; private set; }
        [DataMember]
        public long pej_id { get; private set; }
        [DataMember]
        public string pop_nome { get; private set; }
        [DataMember]
        public string pop_observacao { get; private set; }
        [DataMember]
        public bool pop_ativo { get; private set; }
        [DataMember]
        public string pop_telefone { get; private set; }
        /// <summary>
        /// Keeps the whole Email value object, whereas the company contact e-mail keeps only its
        /// address string.
        /// </summary>
        [DataMember]
        public Email pop_email { get; private set; }
        [DataMember]
        public CEP pop_cep { get; private set; }
        [DataMember]
        public string pop_endereco { get; private set; }
        [DataMember]
        public string pop_bairro { get; private set; }
        [DataMember]
        public string pop_complemento { get; private set; }
        [DataMember]
        public string pop_localreferencia { get; private set; }
        [DataMember]
        public string pop_numero { get; private set; }
        [DataMember]
        public string pop_latitude { get; private set; }
        [DataMember]
        public string pop_longitude { get; private set; }

        /// <summary>
        /// Lacks a DataMember attribute, so a data-contract serializer leaves it out, and no
        /// constructor argument feeds it.
        /// </summary>
        public int? pop_entfederativa { get; private set; }

        /// <summary>
        /// Navigation properties are not data members and are not serialized.
        /// </summary>
        public virtual PessoaJuridica PessoaJuridica { get; set; }
        public virtual System.Collections.Generic.ICollection<NotaFiscal> NotasFiscais { get; set; }

        /// <summary>
        /// Leaves defaults and skips the guards; protected so the name and company id must come
        /// through the public constructor.
        /// </summary>
        protected PessoaOrgaoPublico()
        {
            
        }

        /// <summary>
        /// Positional callers must pass longitude before latitude, the reverse of the order in
        /// which the fields are declared.
        /// </summary>
        public PessoaOrgaoPublico(long idPessoaJuridica, string nomeOrgaoPublico, string observacao, bool ativo, string numeroTelefone, Email email,
            CEP cep, string endereco, string bairro, string complemento, string localReferencia, string numero, string longitude, string latitude)
        {
            SetPej_Id(idPessoaJuridica);
            SetPop_Nome(nomeOrgaoPublico);
            SetPop_Observacao(observacao);
            SetPop_Ativo(ativo);
            SetPop_Telefone(numeroTelefone);
            SetPop_Email(email);
            SetPop_Cep(cep);
            SetPop_Endereco(endereco);
            SetPop_Bairro(bairro);
            SetPop_Complemento(complemento);
            SetPop_LocalReferencia(localReferencia);
            SetPop_Numero(numero);
            SetPop_Longitude(longitude);
            SetPop_Latitude(latitude);
        }

        public void SetPej_Id(long idPessoaJuridica)
        {
            Guard.ParaIdValido(idPessoaJuridica, "O Código da Pessoa Jurídica Não Foi Informado!");
            pej_id = idPessoaJuridica;
        }

        /// <summary>
        /// Guard.ParaNullOuEmBranco rejects a missing name; the name is stored only after that call
        /// returns.
        /// </summary>
        public void SetPop_Nome(string nomeOrgaoPublic)
        {
            Guard.ParaNullOuEmBranco(nomeOrgaoPublic, "O Nome do Orgão Público Não Foi Informado!");
            pop_nome = nomeOrgaoPublic;
        }

        public void SetPop_Observacao(string observacao)
        {
            pop_observacao = observacao;
        }

        public void SetPop_Ativo(bool ativo)
        {
            pop_ativo = ativo;
        }

        /// <summary>
        /// The phone is stored as given, with no format check.
        /// </summary>
        public void SetPop_Telefone(string telefone)
        {
            pop_telefone = telefone;
        }

        public void SetPop_Email(Email email)
        {
            pop_email = email;
        }

        /// <summary>
        /// The CEP value object is stored as passed, without any check.
        /// </summary>
        public void SetPop_Cep(CEP cep)
        {
            CEP cep1 = cep;
            pop_cep = cep1;
        }

        public void SetPop_Endereco(string endereco)
        {
            pop_endereco = endereco;
        }

        public void SetPop_Bairro(string bairro)
        {
            pop_bairro = bairro;
        }

        public void SetPop_Complemento(string complemento)
        {
            pop_complemento = complemento;
        }

        public void SetPop_LocalReferencia(string localReferencia)
        {
            pop_localreferencia = localReferencia;
        }

        public void SetPop_Numero(string numero)
        {
            pop_numero = numero;
        }

        public void SetPop_Longitude(string longitude)
        {
            pop_longitude = longitude;
        }

        public void SetPop_Latitude(string latitude)
        {
            pop_latitude = latitude;
        }
    }
}
