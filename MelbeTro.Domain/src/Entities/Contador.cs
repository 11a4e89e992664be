/*
 * Holds an accountant's record: CPF, office CNPJ, name, registration number, address, contact
 * data, a password and an active flag, linked to a set of companies. The class declares no base
 * class. The constructor runs every setter once. Only the CPF, the name and the CEP are checked,
 * and the CPF and CEP checks read a member of the value object passed in. con_senha has no
 * [DataMember], so data contract serialization leaves it out while the other scalar fields go in.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Contador
    {
        [DataMember]
        public long con_id { get; private set; }
        [DataMember]
        public CPF con_cpf { get; private set; }
        [DataMember]
        public CNPJ con_cnpjescritorio { get; private set; }
        [DataMember]
        public string con_nome { get; private set; }
        /// <summary>
        /// Public setter, so the CRC number can also be assigned directly. SetCon_NumeroCRC stores
        /// it without any check either.
        /// </summary>
        [DataMember]
        public string con_numerocrc { get; set; }
        [DataMember]
        public CEP con_cep { get; private set; }
        [DataMember]
        public string con_cidade { get; private set; }
        /// <summary>
        /// Stored as given; no range or zero check is applied to the IBGE code.
        /// </summary>
        [DataMember]
        public int con_ibge { get; private set; }
        [DataMember]
        public string con_uf { get; private set; }
        [DataMember]
        public string con_logradouro { get; private set; }
        [DataMember]
        public string con_numerologradouro { get; private set; }
        [DataMember]
        public string con_complemento { get; private set; }
        [DataMember]
        public string con_bairro { get; private set; }
        [DataMember]
        public string con_telefone { get; private set; }
        [DataMember]
        public Email con_email { get; private set; }
        /// <summary>
        /// Written only through SetCon_Senha, which stores the string as passed without any check.
        /// </summary>
        public string con_senha { get; private set; }
        [DataMember]
        public bool con_ativo { get; private set; }

        /// <summary>
        /// Companies associated with this accountant; the constructor does not fill this
        /// collection.
        /// </summary>
        public virtual ICollection<Empresa> Empresas { get; set; }


        protected Contador() { }

        public Contador(CPF cpfContador,
            CNPJ cnpjEscritorio,
            string nome,
            string numeroCRC,
            CEP cep,
            string cidade,
            int codigoIbge,
            string uf,
            string logradouro,
            string numeroLogradouro,
            string complemento,
            string bairro,
            string telefone,
            Email email,
            string senha,
            bool ativo)
        {
            this.SetCon_Cpf(cpfContador);
            this.SetCon_Cnpjescritorio(cnpjEscritorio);
            this.SetCon_Nome(nome);
            this.SetCon_NumeroCRC(numeroCRC);
            this.SetCon_CEP(cep);
            this.SetCon_Cidade(cidade);
            this.SetCon_Ibge(codigoIbge);
            this.SetCon_UF(uf);
            this.SetCon_Logradouro(logradouro);
            this.SetCon_NumeroLogradouro(numeroLogradouro);
            this.SetCon_Complemento(complemento);
            this.SetCon_Bairro(bairro);
            this.SetCon_Telefone(telefone);
            this.SetCon_Email(email);
            this.SetCon_Senha(senha);
            this.SetCon_Ativo(ativo);
        }


        /// <summary>
        /// Validates cpfContador.Numero rather than the CPF object, so the check covers the number
        /// inside it. The value object itself is then stored as is.
        /// </summary>
        public void SetCon_Cpf(CPF cpfContador)
        {
            Guard.ParaNullOuEmBranco(cpfContador.Numero, "Obrigatório Informar o CPF do Contador");
            this.con_cpf = cpfContador;
        }

        /// <summary>
        /// The office CNPJ has no check here and is stored as given.
        /// </summary>
        public void SetCon_Cnpjescritorio(CNPJ cnpjEscritorio)
        {
            this.con_cnpjescritorio = cnpjEscritorio;
        }

        public void SetCon_Nome(string nome)
        {
            Guard.ParaNullOuEmBranco(nome, "Obrigatório Informar o Nome do Contador");
            this.con_nome = nome;
        }

        public void SetCon_NumeroCRC(string numeroCRC)
        {
            this.con_numerocrc = numeroCRC;
        }

        /// <summary>
        /// Like SetCon_Cpf, this validates the inner CodigoCep text before storing the CEP value
        /// object.
        /// </summary>
        public void SetCon_CEP(CEP cep)
        {
            Guard.ParaNullOuEmBranco(cep.CodigoCep, "Obrigatório Informar o Código do CEP");
            this.con_cep = cep;
        }

        public void SetCon_Cidade(string cidade)
        {
            this.con_cidade = cidade;
        }

        public void SetCon_Ibge(int codigoIbge)
        {
            this.con_ibge = codigoIbge;
        }

        public void SetCon_UF(string uf)
        {
            this.con_uf = uf;
        }

        public void SetCon_Logradouro(string logradouro)
        {
            this.con_logradouro = logradouro;
        }

        public void SetCon_NumeroLogradouro(string numeroLogradouro)
        {
            this.con_numerologradouro = numeroLogradouro;
        }

        public void SetCon_Complemento(string complemento)
        {
            this.con_complemento = complemento;
        }

        public void SetCon_Bairro(string bairro)
        {
            this.con_bairro = bairro;
        }

        public void SetCon_Telefone(string telefone)
        {
            this.con_telefone = telefone;
        }

        /// <summary>
        /// No check is made on the Email value before storing it.
        /// </summary>
        public void SetCon_Email(Email email)
        {
            this.con_email = email;
        }

        public void SetCon_Senha(string senha)
        {
            this.con_senha = senha;
        }

        /// <summary>
        /// Plain assignment; changing the active flag here does not touch the Empresas collection.
        /// </summary>
        public void SetCon_Ativo(bool ativo)
        {
            this.con_ativo = ativo;
        }
    }
}
