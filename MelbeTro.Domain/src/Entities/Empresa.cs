/*
 * Represents a company and the data linked to it. Most scalar columns have private setters, so
 * code outside the class changes them only through the Set methods. Three of those methods check
 * their value with a Guard call before assigning it; the rest store what they receive. The public
 * constructor calls every setter once, in a fixed order, so a new instance goes through the same
 * checks as later edits. The protected parameterless constructor and the virtual reference
 * properties are left for Entity Framework to fill when it loads a row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// DataContractSerializer writes only members marked [DataMember], so the reference properties
    /// and emp_importarfaturamentoabase are not part of the serialized contract.
    /// </summary>
    [DataContract]
    public class Empresa : EntidadeSincro
    {
        /// <summary>
        /// Public setter with no validation, unlike the private-set columns below, so any code can
        /// assign the key directly.
        /// </summary>
        [DataMember]
        public int emp_id { get; set; }


        [DataMember]
        public Int64 usu_id { get; private set; }

        [DataMember]
        public string emp_nomefantasia { get; private set; }

        [DataMember]
        public string emp_razaosocial { get; private set; }

        [DataMember]
        public bool emp_ativa { get; private set; }

        [DataMember]
        public DateTime emp_datainclusao { get; private set; }

        [DataMember]
        public int emp_regimetributario { get; private set; }

        [DataMember]
        public int emp_enquadramentofiscal { get; private set; }

        /// <summary>
        /// Has no [DataMember], so it is not serialized. SetEmp_importarFaturamentoAllalor always
        /// stores a non-null bool, but an instance made through the protected constructor keeps
        /// null until that setter runs.
        /// </summary>
        public Nullable<bool> emp_importarfaturamentoabase { get; private set; }

        /// <summary>
        /// Nullable and stored by SetCon_Id without any check, so null is kept as given.
        /// </summary>
        [DataMember]
        public Int64? con_id { get; private set; }

        /// <summary>
        /// SetEmp_logo stores the caller's array reference, not a copy, so later writes to that
        /// array also change this logo.
        /// </summary>
        [DataMember]
        public Byte[] emp_logo { get; private set; }

        /// <summary>
        /// Public setter with no validation, like emp_id and emp_odbc.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }

        [DataMember]
        public bool emp_usasac { get; private set; }

        [DataMember]
        public string emp_odbc { get; set; }


        //Referências
        public virtual Usuario Usuario { get; set; }

        /// <summary>
        /// These reference properties are virtual so Entity Framework can override them with
        /// lazy-loading proxies. None carries [DataMember], so none is serialized with the entity.
        /// </summary>
        public virtual Contador Contador { get; set; }

        public virtual ICollection<Local> Locais { get; set; }

        public virtual ICollection<AutorizadosXml> AutorizadosXml { get; set; }

        public virtual ICollection<Pessoa> Pessoas { get; set; }

        public virtual ICollection<Marca> Marcas { get; set; }

        public virtual ICollection<VeiculoCliente> VeiculoCliente { get; set; }

        public virtual ICollection<Grupo> Grupos { get; set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        public virtual ICollection<ContaCorrente> ContasCorrentes { get; set; }

        public virtual ICollection<ComponentesFrete> ComponentesFretes { get; set; }

        public virtual ICollection<FormaPagamento> FormasPagamentos { get; set; }

        public virtual ICollection<TabelaRetencao> TabelaRetencoes { get; set; }

        public virtual ICollection<CondicaoPagamento> CondicoesPagamentos { get; set; }

        public virtual ICollection<Ncm> Ncms { get; set; }

        public virtual ICollection<TributacaoPisCofins> TributacoesPisCofins { get; set; }

        public virtual ICollection<TributacaoIcms> TributacoesIcms { get; set; }

        public virtual ICollection<ModalidadeGrade> ModalidadesGrades { get; set; }

        public virtual ICollection<GrupoEmpresarialEmpresa> GruposEmpresariaisEmpresas { get; set; }

        public virtual ICollection<UsuarioAcesso> UsuariosAcessos { get; set; }

        public virtual ICollection<VigenciaFiscal> VigenciaFiscal { get; set; }

        public virtual ICollection<OperacaoDebitoCredito> OperacoesDebitoCredito { get; set; }

        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }

        public virtual ICollection<ParametrosEmpresa> ParametrosEmpresas { get; set; }

        public virtual ICollection<Historico> Historicos { get; set; }

        public virtual ICollection<ModeloEtiqueta> ModelosEtiqueta { get; set; }

        public virtual ICollection<TokenApi> TokenApi { get; set; }

        public virtual ICollection<TipoEquipamento> TipoEquipamento { get; set; }

        public virtual ICollection<TipoServico> TipoServico { get; set; }

        public virtual ICollection<TributacaoIbsCbs> TributacaoIbsCbs { get; set; }

        public virtual ICollection<ItemMenuFavorito> ItemMenuFavorito { get; set; }

        public virtual ICollection<TipoAnexo> TipoAnexo { get; set; }

        public virtual ICollection<TipoContrato> TipoContrato { get; set; }

        public virtual ICollection<Indexador> Indexador { get; set; }

        public virtual ICollection<ClienteRestricao> ClienteRestricao { get; set; }
        
        public virtual ICollection<Seguradora> Seguradora { get; set; }

        //Mapeamentos entity
        protected Empresa() { }    


        /// <summary>
        /// Médoto Construtor
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// Alteração: 04/09/2014.
        /// </remarks>
        public Empresa(Int64 idUsuario, string nomefantasiaEmpresa, string razaoSocialEmpresa, bool empresaAtiva, DateTime dataInclusaoEmpresa, Int32 regimeTributario, Int32 enquadramentoFiscal, Int64? codigoContador, Byte[] logoEmpresa, bool importarFaturamentoAllalor = true)
        {
            // The setters run in this order. If a Guard check does not return normally, the
            // setters after it never run.
            SetUsu_id(idUsuario);
            SetEmp_nomeFantasia(nomefantasiaEmpresa);
            SetEmp_razaoSocial(razaoSocialEmpresa);
            SetEmp_ativa(empresaAtiva);
            SetEmp_dataInclusao(dataInclusaoEmpresa);
            SetEmp_regimeTributario(regimeTributario);
            SetEmp_enquadramentoFiscal(enquadramentoFiscal);
            SetCon_Id(codigoContador);
            SetEmp_logo(logoEmpresa);
            // Defaults to true when the caller leaves out the last argument.
            SetEmp_importarFaturamentoAllalor(importarFaturamentoAllalor);
        }


        /// <summary>
        /// Writes emp_importarfaturamentoabase even though its name differs from that field, so
        /// search for this method when tracing where the flag is set.
        /// </summary>
        public void SetEmp_importarFaturamentoAllalor(bool importarFaturamentoAllalor)
        {
            this.emp_importarfaturamentoabase = importarFaturamentoAllalor;
        }

        /// <summary>
        /// Método para setar o código do usuário
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// </remarks>
        public void SetUsu_id(Int64 idUsuario)
        {
            // The field is assigned only after Guard.ParaIdValido returns.
            Guard.ParaIdValido(idUsuario, "O código do usuário deve ser informado!");
            this.usu_id = idUsuario;
        }

        /// <summary>
        /// Método para setar o nome fantasia da empresa
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// </remarks>
        public void SetEmp_nomeFantasia(string nomefantasiaEmpresa)
        {
            // The name is stored only after Guard.ParaNullOuEmBranco returns, so null or blank
            // input never reaches the field through this path.
            Guard.ParaNullOuEmBranco(nomefantasiaEmpresa, "O nome fantasia não foi informado!");   
            this.emp_nomefantasia = nomefantasiaEmpresa;
        }

        /// <summary>
        /// Método para setar a razão social da empresa
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// </remarks>
        public void SetEmp_razaoSocial(string razaoSocialEmpresa)
        {
            // Same null-or-blank check as the trade name, with its own message.
            Guard.ParaNullOuEmBranco(razaoSocialEmpresa, "A razão social não foi informada!");
            this.emp_razaosocial = razaoSocialEmpresa;
        }

        /// <summary>
        /// Método para setar o status da empresa
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// </remarks>
        public void SetEmp_ativa(bool empresaAtiva)
        {
            this.emp_ativa = empresaAtiva;
        }

        /// <summary>
        /// Método para setar a data de inclusão da empresa
        /// </summary>
        /// <remarks>
        /// Data: 27/11/2012 
        /// </remarks>
        public void SetEmp_dataInclusao(DateTime dataInclusaoEmpresa)
        {
            this.emp_datainclusao = dataInclusaoEmpresa;
        }

        /// <summary>
        /// Método para setar o enquadramento fiscal da Empresa
        /// </summary>
        /// <remarks>
        /// Data: 26/09/2014 
        /// </remarks>
        public void SetEmp_enquadramentoFiscal(int enquadramentoFiscal)
        {
            // Stored as a raw int with no range check, so any value, 0 included, is accepted.
            // SetEmp_regimeTributario treats regimeTributario the same way.
            this.emp_enquadramentofiscal = enquadramentoFiscal;
        }

        /// <summary>
        /// Método para setar o regime de Tributação da Empresa
        /// </summary>
        /// <remarks>
        /// Data: 04/09/2014 
        /// </remarks>
        public void SetEmp_regimeTributario(Int32 regimeTributario)
        {
            this.emp_regimetributario = regimeTributario;
        }

        /// <summary>
        /// Método para setar o código Contador
        /// </summary>
        /// <remarks>
        /// Data: 02/10/2015 
        /// </remarks>
        public void SetCon_Id(Int64? codigoContador)
        {
            this.con_id = codigoContador;
        }

        /// <summary>
        /// Método para setar a imagem da empresa
        /// </summary>
        /// <remarks>
        /// Data: 04/09/2014 
        /// </remarks>
        public void SetEmp_logo(Byte[] logoEmpresa)
        {
            this.emp_logo = logoEmpresa;
        }
    }
}
