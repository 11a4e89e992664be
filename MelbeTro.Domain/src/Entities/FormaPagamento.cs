/*
 * Holds one payment-method record and keeps its state behind private setters, so once an instance
 * exists, code changes most fields only through the public Set methods. The constructor sends
 * nearly every argument through those setters, which is where the few checks live: the company id,
 * the description and the default discount. The navigation properties carry no DataMember
 * attribute, so data contract serialization writes only the scalar columns. Enum arguments are
 * stored as their underlying int values.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Payment method owned by one company. Only members marked DataMember travel in sync.
    /// </summary>
    [DataContract]
    public class FormaPagamento : EntidadeSincro
    {
        /// <summary>
        /// Public setter, unlike the other columns, so it can be assigned outside the Set methods;
        /// the constructor never touches it and leaves 0 on a new instance.
        /// </summary>
        [DataMember]
        public long fpg_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public long? loc_id { get; private set; }
        [DataMember]
        public long? ctc_id { get; private set; }
        [DataMember]
        public string fpg_descricao { get; private set; }
        [DataMember]
        public bool fpg_ativo { get; private set; }
        [DataMember]
        public bool fpg_emiteboleto { get; private set; }
        [DataMember]
        public int fpg_tipopagamento { get; private set; }
        [DataMember]
        public int? fpg_condicaopadrao { get; private set; }
        /// <summary>
        /// No method in this class assigns fpg_usatef, fpg_codigofuncaotef, fpg_codigo,
        /// fpg_tipoemissaoboleto or fpg_modeloduplicata, so a constructed instance leaves them at
        /// null or 0.
        /// </summary>
        [DataMember]
        public bool? fpg_usatef { get; private set; }
        [DataMember]
        public int? fpg_codigofuncaotef { get; private set; }
        [DataMember]
        public bool fpg_principal { get; private set; }
        [DataMember]
        public bool fpg_imprimecarne { get; private set; }
        [DataMember]
        public int fpg_tipoavistaaprazo { get; private set; }
        [DataMember]
        public decimal? fpg_descontopadrao { get; private set; }
        [DataMember]
        public bool fpg_padraosistema { get; private set; }
        [DataMember]
        public bool fpg_quitacaoantecipacao { get; private set; }
        [DataMember]
        public int? fpg_tipointegracao { get; private set; }
        [DataMember]
        public long fpg_codigo { get; private set; }
        [DataMember]
        public int? fpg_tipoemissaoboleto { get; private set; }
        [DataMember]
        public int? fpg_modeloduplicata { get; private set; }
        
        //EF
        public virtual Empresa Empresa { get; set; }

        public virtual Local Local { get; set; }

        public virtual ContaCorrente ContaCorrente { get; set; }

        public virtual ICollection<DefinicaoBoleto> DefinicoesBoletos { get; set; }

        public virtual ICollection<CondicaoPagamento> CondicoesPagamentos { get; set; }

        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }

        public virtual ICollection<OrcamentoFormaPagamento> OrcamentoFormaPagamento { get; set; }
        public virtual ICollection<PedidoFormaPgto> PedidoFormasPgtos { get; set; }

        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }
        public virtual ICollection<MovimentoContaCorrente> MovimentosContaCorrente { get; set; }

        public virtual ICollection<RecebimentoCartao> RecebimentoCartao { get; set; }

        public virtual ICollection<PreVendaFormaPgto> PreVendaFormaPgto { get; set; }

        public virtual ICollection<PixCobranca> PixCobranca { get; set; }

        public virtual ICollection<ContratoServico> ContratoServico { get; set; }

        public virtual ICollection<FaturaContrato> FaturaContrato { get; set; }

        /// <summary>
        /// Protected, so outside code has to use the validating constructor. It runs no guard, so
        /// an instance created through it holds default values until its properties are filled.
        /// </summary>
        protected FormaPagamento() { }

        /// <summary>
        /// The enum type is written fully qualified because inside this class the bare name
        /// FormaPagamento means the class itself. Setter order matters when a check fails: if the
        /// emp_id guard throws, construction stops before the description is checked.
        /// </summary>
        public FormaPagamento(int IdEmpresaFormaPagamento, long? idLocal, long? idContaCorrente, string descricaoFormaPagamento, bool ativoInativo, bool emiteBoleto, MelbeTro.Domain.Enuns.FormaPagamento tipoPagamento, int? condicaoPagamentoPadrao, long? tefConfig, bool principal, bool imprimeCarne, TipoFormaPagamento tipoFormaPagamento = TipoFormaPagamento.AVista, decimal? descontoPadrao = null, IntegracaoPagamentos? integracaoPagamento = null)
        {
            SetEmp_Id(IdEmpresaFormaPagamento);
            SetLoc_id(idLocal);
            SetCtc_id(idContaCorrente);
            SetFpg_Descricao(descricaoFormaPagamento);
            SetFpg_Ativo(ativoInativo);
            SetFpg_EmiteBoleto(emiteBoleto);
            SetFpg_TipoPagamento((int)tipoPagamento);
            // Assigned directly because there is no setter method for it; any int, or null, is
            // accepted.
            fpg_condicaopadrao = condicaoPagamentoPadrao;
            SetFpg_Principal(principal);
            SetFpg_ImprimeCarne(imprimeCarne);
            SetFpg_TipoAVistaAPrazo(tipoFormaPagamento);
            SetFpg_DescontoPadrao(descontoPadrao);
            // A new instance always starts with both flags false, and no method here changes them
            // afterwards.
            fpg_padraosistema = false;
            fpg_quitacaoantecipacao = false;
            SetFpg_TipoIntegracao(integracaoPagamento);
        }

        /// <summary>
        /// Null skips the guard and clears the field. A value such as 10m is first passed to
        /// Guard.ParaValorNegativo and is stored only if that call returns.
        /// </summary>
        public void SetFpg_DescontoPadrao(decimal? descontoPadrao)
        {
            if (descontoPadrao.HasValue)
                Guard.ParaValorNegativo(descontoPadrao.Value, "Desconto Padrão Aplicado a Forma de Pagamento");

            fpg_descontopadrao = descontoPadrao;
        }

        public void SetFpg_TipoAVistaAPrazo(TipoFormaPagamento tipoFormaPagamento)
        {
            // Stores the enum's underlying int, so the constructor default
            // TipoFormaPagamento.AVista is saved as whatever number that member carries.
            fpg_tipoavistaaprazo = (int)tipoFormaPagamento;
        }

        public void SetEmp_Id(int IdEmpresaFormaPagamento)
        {
            // The guard runs before the assignment, so a rejected id leaves emp_id at its previous
            // value.
            Guard.ParaIdValido(IdEmpresaFormaPagamento, "O código da empresa não foi informado!");

            this.emp_id = IdEmpresaFormaPagamento;
        }

        public void SetLoc_id(long? idLocal)
        {
            this.loc_id = idLocal;
        }

        public void SetCtc_id(long? idContaCorrente)
        {
            this.ctc_id = idContaCorrente;
        }

        public void SetFpg_Descricao(string descricaoFormaPagamento)
        {
            // Same ordering: a rejected description keeps the old text. Nothing here trims the
            // text or limits its length.
            Guard.ParaNullOuEmBranco(descricaoFormaPagamento, "A descrição da forma de pagamento não foi informada!");

            fpg_descricao = descricaoFormaPagamento;
        }

        public void SetFpg_Ativo(bool ativoInativo)
        {
            fpg_ativo = ativoInativo;
        }

        public void SetFpg_EmiteBoleto(bool emiteBoleto)
        {
            fpg_emiteboleto = emiteBoleto;
        }

        public void SetFpg_TipoPagamento(int tipoPagamento)
        {
            // Takes a raw int, so callers outside the constructor can store values that are not
            // members of the enum.
            fpg_tipopagamento = tipoPagamento;
        }
     
        public void SetFpg_Principal(bool principal)
        {
            this.fpg_principal = principal;
        }

        public void SetFpg_ImprimeCarne(bool imprimeCarne)
        {
            fpg_imprimecarne = imprimeCarne;
        }

        public void SetFpg_TipoIntegracao(IntegracaoPagamentos? integracaoPagamento)
        {
            // The nullable cast keeps null as null and turns a member into its underlying int.
            fpg_tipointegracao = (int?)integracaoPagamento;
        }
    }
}
