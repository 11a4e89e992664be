/*
 * A serializable entity whose [DataMember] properties hold scalar values and whose virtual
 * properties link it to a Pessoa, a Cbo and many related collections. The public constructor sends
 * every argument through its matching setter, so the one guard, on pes_id, runs at creation. Most
 * scalar properties have private setters and change only through the Set methods, while cli_id,
 * codigo_integracao and cli_percabatimentoboleto can be assigned directly. Three setters are
 * private, so the prospect flag, category and activity can be given only through the constructor.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
   

namespace MelbeTro.Domain.Entities
{

    [DataContract]
    public class Cliente : EntidadeSincro
    {
        
        /// <summary>
        /// cli_id has a public setter and no constructor parameter, so a newly constructed instance
        /// holds 0 here until something assigns it.
        /// </summary>
        [DataMember]
        public long cli_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public Nullable<int> cbo_id { get; private set; }
        [DataMember]
        public long cli_codigo { get; private set; }
        [DataMember]
        public Boolean cli_naoprotestar { get; private set; }
        [DataMember]
        public Nullable<decimal> cli_valorlimitecredito { get; private set; }
        [DataMember]
        public Nullable<DateTime> cli_datainiciallimitecred { get; private set; }
        [DataMember]
        public Nullable<DateTime> cli_datafinallimitecred { get; private set; }
        [DataMember]
        public String cli_observacao { get; private set; }
        [DataMember]
        public Nullable<int> cli_regimetributariofiscal { get; private set; }
        [DataMember]
        public Boolean cli_ativo { get; private set; }
        /// <summary>
        /// The type is nullable, but the only setter takes a plain bool, so a value set through it
        /// is always true or false and never null.
        /// </summary>
        [DataMember]
        public Nullable<Boolean> cli_calcularetencao { get; private set; }
        [DataMember]
        public DateTime cli_datainclusao { get; private set; }
        [DataMember]
        public DateTime cli_dataalteracao { get; private set; }
        [DataMember]
        public Boolean cli_vendasomenteavista { get; private set; }
        [DataMember]
        public Boolean cli_clientecontribuinteicms { get; private set; }
        [DataMember]
        public Boolean cli_prospect { get; private set; }
        [DataMember]
        public Nullable<long> cat_id { get; private set; }
        [DataMember]
        public Nullable<long> atv_id { get;  private set; }
        /// <summary>
        /// This public property has no constructor parameter, so it starts as null on a new
        /// instance.
        /// </summary>
        [DataMember]
        public String codigo_integracao { get; set; }
        [DataMember]
        public Nullable<decimal> cli_percdescontopadrao { get; private set; }
        [DataMember]
        public Nullable<bool> cli_naogerardadosfiscais { get; private set; }
        
        /// <summary>
        /// This property has no [DataMember], unlike those above, so DataContractSerializer leaves
        /// it out of the contract. It has a public setter and no constructor parameter.
        /// </summary>
        public Nullable<decimal> cli_percabatimentoboleto { get; set; }

        /// <summary>
        /// The navigation properties carry no [DataMember] either, so they are not part of the
        /// serialized data.
        /// </summary>
        public virtual Pessoa Pessoa { get; set; }
        public virtual Cbo Cbo { get; set; }
        public virtual ICollection<RetencaoClienteFornecedor> RetencaoClienteFornecedor { get; set; }
        public virtual ICollection<VeiculoCliente> VeiculoCliente { get; set; }
        public virtual ICollection<Pedido> Pedidos { get; set; }
        public virtual ICollection<Orcamento> Orcamentos { get; set; }
        public virtual ICollection<PlanoContaContabil> PlanoContaContabil { get; set; }
        public virtual ICollection<VendaCondicional> VendasCondicionais { get; set; }
        public virtual ICollection<ListaPreco> ListaPreco { get; set; }
        public virtual ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }
        public virtual ICollection<PessoaAutorizada> PessoasAutorizadas { get; set; }
        public virtual ICollection<EquipamentoCliente> EquipamentoCliente { get; set; }
        public virtual ICollection<ClienteRestricao> ClienteRestricao { get; set; }
        public virtual ICollection<ClienteDescontoAntecipacao> ClienteDescontoAntecipacao { get; set; }

		/// <summary>
		/// Runs no setters and no guards, so pes_id stays 0 and every flag stays false. Only
		/// subclasses and code inside the class can call it.
		/// </summary>
		protected Cliente() { }

        /// <summary>
        /// The optional trailing parameters make a new record not a prospect, with no category or
        /// activity, the retention flag false and naoGerarDadosFiscais null. The guarded setter
        /// runs first, so if its guard throws, the call fails before any other value is assigned.
        /// </summary>
        public Cliente(
            Int64 codigoPessoaCliente,
            Nullable<int> codigoCBOCliente,
            Int64 codigoCliente,
            Boolean naoProtestarCliente,
            Nullable <Decimal> valorLimiteCreditoCliente,
            Nullable<DateTime> dataInicialLimiteCreditoCliente,
            Nullable < DateTime > dataFinalLimiteCreditoCliente,
            String observacaoCliente,
            Nullable<RegimeTributarioFiscal> regimeTributarioFiscalCliente,
            Boolean ativoInativo,
            DateTime dataInclusaoCliente,
            DateTime dataAlteracaoCliente,
            Boolean vendasSomenteAVistaCliente,
            Boolean contribuinteIcms,
            Boolean clienteProspecto = false,
            Nullable<long> categoria = null,
            Nullable<long> atividade = null,
            Boolean calculaRetencao = false,
            Nullable<bool> naoGerarDadosFiscais = null
        )
        {
            SetPes_Id(codigoPessoaCliente);
            SetCbo_Id(codigoCBOCliente);
            SetCli_Codigo(codigoCliente);
            SetCli_NaoProtestar(naoProtestarCliente);
            SetCli_ValorLimiteCredito(valorLimiteCreditoCliente);
            SetCli_DataInicialLimiteCred(dataInicialLimiteCreditoCliente);
            SetCli_DataFinalLimiteCred(dataFinalLimiteCreditoCliente);
            SetCli_Observacao(observacaoCliente);
            // Converts the enum to its underlying int for storage. Null stays null, and a member
            // whose underlying value is n is stored as n.
            SetCli_RegimeTributarioFiscal(regimeTributarioFiscalCliente == null ? null : (Nullable<int>)regimeTributarioFiscalCliente);
            SetCli_Ativo(ativoInativo);
            SetCli_DataInclusao(dataInclusaoCliente);
            SetCli_DataAlteracao(dataAlteracaoCliente);
            SetCli_VendasSomenteAVista(vendasSomenteAVistaCliente);
            SetCli_ContribuinteIcms(contribuinteIcms);
            // These three setters are private, so these calls are the only place where prospect,
            // category and activity get their values.
            SetCli_Prospec(clienteProspecto);
            SetCat_Id(categoria);
            SetAtv_Id(atividade);
            SetCli_CalculaRetencao(calculaRetencao);
            SetCli_NaoGerarDadosFiscais(naoGerarDadosFiscais);
        }
        /// <summary>
        /// The id goes to Guard.ParaIdValido with the message shown before it is stored. If that
        /// guard throws, pes_id keeps its previous value.
        /// </summary>
        public void SetPes_Id(Int64 codigoPessoaCliente) {
            Guard.ParaIdValido(codigoPessoaCliente, "O código da pessoa não foi informado!");

            this.pes_id = codigoPessoaCliente;
        }
        public void SetCbo_Id(Nullable<int> codigoCBOCliente) {
            this.cbo_id = codigoCBOCliente;
        }
        /// <summary>
        /// There is no guard here, so any long, including 0 or a negative number, is stored as
        /// given.
        /// </summary>
        public void SetCli_Codigo(Int64 codigoCliente) {
            this.cli_codigo = codigoCliente;
        }
        public void SetCli_NaoProtestar(Boolean naoProtestarCliente) {
            this.cli_naoprotestar = naoProtestarCliente;
        }
        /// <summary>
        /// The limit amount and its start and end dates are each stored as given. There is no
        /// cross-check among the three, so callers must keep them consistent.
        /// </summary>
        public void SetCli_ValorLimiteCredito(Nullable<Decimal> valorLimiteCreditoCliente) {
           
            this.cli_valorlimitecredito = valorLimiteCreditoCliente;
        }
        public void SetCli_DataInicialLimiteCred(Nullable<DateTime> dataInicialLimiteCreditoCliente) {
            this.cli_datainiciallimitecred = dataInicialLimiteCreditoCliente;
        }
        public void SetCli_DataFinalLimiteCred(Nullable<DateTime> dataFinalLimiteCreditoCliente) {
            this.cli_datafinallimitecred = dataFinalLimiteCreditoCliente;
        }
        public void SetCli_Observacao(String observacaoCliente) {
            this.cli_observacao = observacaoCliente;
        }
        /// <summary>
        /// This setter is public and takes an int, so a direct caller bypasses the enum conversion
        /// in the constructor and can store any int.
        /// </summary>
        public void SetCli_RegimeTributarioFiscal(Nullable<int> regimeTributarioFiscalCliente) {
            this.cli_regimetributariofiscal = regimeTributarioFiscalCliente;
        }
        public void SetCli_Ativo(Boolean ativoInativo) {
            this.cli_ativo = ativoInativo;
        }
        public void SetCli_DataInclusao(DateTime dataInclusaoCliente) {
            this.cli_datainclusao = dataInclusaoCliente;
        }
        public void SetCli_DataAlteracao(DateTime dataAlteracaoCliente) {
            this.cli_dataalteracao = dataAlteracaoCliente;
        }
        public void SetCli_VendasSomenteAVista(Boolean vendasSomenteAVistaCliente) {
            this.cli_vendasomenteavista = vendasSomenteAVistaCliente;
        }
        public void SetCli_ContribuinteIcms(Boolean contribuinteIcms) {
            this.cli_clientecontribuinteicms = contribuinteIcms;
        }
        private void SetCli_Prospec(Boolean clienteProspecto) {
            this.cli_prospect = clienteProspecto;
        }
        private void SetCat_Id(Nullable<long> categoria) {
            this.cat_id = categoria;
        }
        private void SetAtv_Id(Nullable<long> atividade) {
            this.atv_id = atividade;
        }
        /// <summary>
        /// With no argument, the default false is stored, not null.
        /// </summary>
        public void SetCli_CalculaRetencao(Boolean calculaRetencao = false) {
            this.cli_calcularetencao = calculaRetencao;
        }
        /// <summary>
        /// With no argument, the value is reset to null.
        /// </summary>
        public void SetCli_NaoGerarDadosFiscais(Nullable<Boolean> naoGerarDadosFiscais = null) {
            this.cli_naogerardadosfiscais = naoGerarDadosFiscais;
        }

    }
}
