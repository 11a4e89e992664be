/*
 * Defines the person record shared by every role, with each role marked by a boolean flag, plus
 * its company, name, kind and dates. The values carry DataMember for DataContractSerializer and
 * have private setters. Code outside the class therefore changes them only through the constructor
 * and the Set methods, which run Guard checks before storing. The protected parameterless
 * constructor lets EF build objects without those checks. The virtual properties lead to related
 * records and are not part of the data contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Cadastro base de pessoa (física, jurídica ou estrangeira). Os papéis (cliente, fornecedor,
    /// vendedor, transportador, funcionário, motorista) são marcados por flags.
    /// </summary>
    [DataContract]
    public class Pessoa : EntidadeSincro
    {
        /// <summary>
        /// pes_id and codigo_integracao are the only values with a public setter, and nothing
        /// checks them.
        /// </summary>
        [DataMember]
        public long pes_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string pes_nome { get; private set; }
        [DataMember]
        public int pes_fisicajuridica { get; private set; }
        /// <summary>
        /// No Set method exists for the inclusion date, so only the constructor assigns it.
        /// pes_contato and pes_parceiro are likewise set only at construction.
        /// </summary>
        [DataMember]
        public DateTime pes_datainclusao { get; private set; }
        [DataMember]
        public DateTime? pes_dataalteracao { get; private set; }
        [DataMember]
        public bool pes_ativo { get; private set; }
        [DataMember]
        public bool pes_cliente { get; private set; }
        [DataMember]
        public bool pes_fornecedor { get; private set; }
        [DataMember]
        public bool pes_vendedor { get; private set; }
        [DataMember]
        public bool pes_transportador { get; private set; }
        [DataMember]
        public bool pes_funcionario { get; private set; }
        [DataMember]
        public bool pes_motorista { get; private set; }
        [DataMember]
        public string pes_idestrangeiro { get; private set; }
        [DataMember]
        public bool pes_orgaopublico { get; private set; }
        [DataMember]
        public bool pes_contato { get; private set; }
        [DataMember]
        public bool pes_parceiro { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }

        /// <summary>
        /// The constructor assigns none of these, so they stay null on a new object until set.
        /// </summary>
        public virtual Empresa Empresa { get; set; }
        public virtual PessoaFisica PessoaFisica { get; set; }
        public virtual PessoaJuridica PessoaJuridica { get; set; }
        public virtual ICollection<Cliente> Clientes { get; set; }
        public virtual ICollection<Fornecedor> Fornecedores { get; set; }
        public virtual ICollection<Vendedor> Vendedores { get; set; }
        public virtual ICollection<Transportador> Transportadores { get; set; }
        public virtual ICollection<Funcionario> Funcionarios { get; set; }
        public virtual ICollection<PessoaEndereco> PessoasEnderecos { get; set; }
        public virtual ICollection<PessoaTelefone> PessoasTelefones { get; set; }
        public virtual ICollection<PessoaEmail> PessoasEmails { get; set; }
        public virtual ICollection<PessoaOutroContato> PessoasOutrosContatos { get; set; }

        // construtor do EF
        protected Pessoa()
        {
        }

        /// <summary>
        /// Uses the same Set methods a caller would use, so their Guard checks also apply to new
        /// objects. The inclusion date, pes_contato and pes_parceiro bypass them. The optional
        /// arguments default to no foreign id and to false for the last three flags.
        /// </summary>
        public Pessoa(int empresaId, string nome, FisicaJuridica fisicaJuridica, DateTime dataInclusao, DateTime? dataAlteracao, bool ativo,
            bool cliente, bool fornecedor, bool vendedor, bool transportador, bool funcionario, bool motorista,
            string idEstrangeiro = null, bool orgaoPublico = false, bool contato = false, bool parceiro = false)
        {
            SetEmp_Id(empresaId);
            SetPes_Nome(nome);
            // The enum is cast to its int value, which SetPes_FisicaJuridica then checks.
            SetPes_FisicaJuridica((int)fisicaJuridica);
            pes_datainclusao = dataInclusao;
            SetPes_DataAlteracao(dataAlteracao);
            SetPes_Ativo(ativo);
            SetPes_Cliente(cliente);
            SetPes_Fornecedor(fornecedor);
            SetPes_Vendedor(vendedor);
            SetPes_Transportador(transportador);
            SetPes_Funcionario(funcionario);
            SetPes_Motorista(motorista);
            SetPes_IdEstrangeiro(idEstrangeiro);
            SetPes_OrgaoPublico(orgaoPublico);
            pes_contato = contato;
            pes_parceiro = parceiro;
        }

        /// <summary>
        /// Only this id is checked with Guard.ParaIdValido; SetPes_Id stores its value without a
        /// check.
        /// </summary>
        public void SetEmp_Id(int empresaId)
        {
            Guard.ParaIdValido(empresaId, "O código da empresa não foi informado!");
            emp_id = empresaId;
        }

        /// <summary>
        /// No Guard call, unlike SetEmp_Id, so any value, 0 included, is stored.
        /// </summary>
        public void SetPes_Id(long pessoaId)
        {
            pes_id = pessoaId;
        }

        public void SetPes_Nome(string nome)
        {
            // The null-or-blank check comes before Trim, so Trim is only reached with text that
            // passed it.
            Guard.ParaNullOuEmBranco(nome, "O nome da pessoa não foi informado!");
            // Length is measured before trimming, so leading and trailing spaces count toward the
            // 200. A 199-character name with two trailing spaces is checked as 201 characters,
            // even though only 199 would be stored.
            Guard.ValidarTamanhoString(nome, 200, "O nome da pessoa deve ter no máximo 200 caracteres!");
            pes_nome = nome.Trim();
        }

        /// <summary>
        /// Any int reaching here, whether from the constructor's enum cast or from a direct call,
        /// is checked against the range 1 to 3 given to ValidarValoresEntre.
        /// </summary>
        public void SetPes_FisicaJuridica(int fisicaJuridica)
        {
            Guard.ValidarValoresEntre(fisicaJuridica, 1, 3, "O tipo de pessoa (física, jurídica ou estrangeiro) informado é inválido!");
            pes_fisicajuridica = fisicaJuridica;
        }

        /// <summary>
        /// No check: passing null clears the change date.
        /// </summary>
        public void SetPes_DataAlteracao(DateTime? dataAlteracao)
        {
            pes_dataalteracao = dataAlteracao;
        }

        public void SetPes_Ativo(bool ativo)
        {
            pes_ativo = ativo;
        }

        public void SetPes_Cliente(bool cliente)
        {
            pes_cliente = cliente;
        }

        public void SetPes_Fornecedor(bool fornecedor)
        {
            pes_fornecedor = fornecedor;
        }

        public void SetPes_Vendedor(bool vendedor)
        {
            pes_vendedor = vendedor;
        }

        public void SetPes_Transportador(bool transportador)
        {
            pes_transportador = transportador;
        }

        public void SetPes_Funcionario(bool funcionario)
        {
            pes_funcionario = funcionario;
        }

        public void SetPes_Motorista(bool motorista)
        {
            pes_motorista = motorista;
        }

        /// <summary>
        /// The length check runs only for non-empty text. Null and the empty string are both stored
        /// as given, with no trimming, so an empty string is not turned into null.
        /// </summary>
        public void SetPes_IdEstrangeiro(string idEstrangeiro)
        {
            if (!string.IsNullOrEmpty(idEstrangeiro))
                Guard.ValidarTamanhoString(idEstrangeiro, 50, "A identificação do estrangeiro deve ter no máximo 50 caracteres!");
            pes_idestrangeiro = idEstrangeiro;
        }

        public void SetPes_OrgaoPublico(bool orgaoPublico)
        {
            pes_orgaopublico = orgaoPublico;
        }
    }
}
