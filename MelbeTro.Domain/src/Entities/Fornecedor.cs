/*
 * Models one record tied to a person id, with optional amounts, codes, free text and two dates,
 * each stored through its own setter. The constructor calls the setters in parameter order, and
 * only the person id is guarded. Every other value, including null or empty strings and negative
 * amounts, is stored as given. The two RegimeTributario arguments arrive as nullable enums and are
 * kept as nullable ints. The dates are whatever the caller passes, and nothing here refreshes
 * for_dataalteracao when another setter runs.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class Fornecedor : EntidadeSincro
    {
        /// <summary>
        /// Public setter, so it can be assigned outside the Set methods; the constructor leaves it
        /// at 0.
        /// </summary>
        [DataMember]
        public long for_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public int? cbo_id { get; private set; }
        [DataMember]
        public long for_codigo { get; private set; }
        [DataMember]
        public decimal? for_valorminimocompra { get; private set; }
        [DataMember]
        public int? for_regimetributariocontabil { get; private set; }
        [DataMember]
        public string for_observacao { get; private set; }
        [DataMember]
        public int? for_regimetributariofiscal { get; private set; }
        [DataMember]
        public decimal? for_valorfretegratis { get; private set; }
        [DataMember]
        public int? for_prazomedioentrega { get; private set; }
        [DataMember]
        public string for_codigobancoagencia { get; private set; }
        [DataMember]
        public string for_numerocontacorrente { get; private set; }
        [DataMember]
        public bool for_ativo { get; private set; }
        [DataMember]
        public DateTime for_datainclusao { get; private set; }
        [DataMember]
        public DateTime for_dataalteracao { get; private set; }
        /// <summary>
        /// Also has a public setter and is not set by the constructor, so it starts null.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }
        /// <summary>
        /// These two flags have no DataMember attribute, so data contract serialization skips them
        /// even though they are public. They start null and change only through their public
        /// setters.
        /// </summary>
        public bool? for_calcularetencao { get; set; }
        public bool? for_devolucaoprodutofornecedor { get; set; }

        //EF
        public virtual Pessoa Pessoa { get; set; }

        public virtual Cbo Cbo { get; set; }
    
        public virtual ICollection<RetencaoClienteFornecedor> RetencaoClienteFornecedor { get; set; }

        public virtual ICollection<OrcamentoOrdemCompra> OrcamentosOrdensCompras { get; set; }

        public virtual ICollection<PlanoContaContabil> PlanoContaContabil { get; set; }
        public virtual ICollection<OrdemCompra> OrdensCompra { get; set; }

        /// <summary>
        /// Protected, so outside code has to use the constructor that guards the person id. This
        /// one runs no check at all.
        /// </summary>
        protected Fornecedor() { }

        public Fornecedor(long idPessoa, int? idCbo, long codigoFornecedor, decimal? valorMinimoCompraFornecedor, RegimeTributarioContabil? regimeTributarioContabilFornecedor, string observacaoFornecedor, RegimeTributarioFiscal? regimeTributarioFiscalFornecedor, decimal? valorFreteGratisFornecedor, int? prazoMedioEntregaFornecedor, string codigoBancoAgenciaFornecedor, string numeroContaCorrenteFornecedor, bool ativoInativo, DateTime dataInclusaoFornecedor, DateTime dataAlteracaoFornecedor)
        {
            SetPes_Id(idPessoa);
            SetCbo_Id(idCbo);
            SetFor_Codigo(codigoFornecedor);
            SetFor_ValorMinimoCompra(valorMinimoCompraFornecedor);
            // Casting a nullable enum to int? keeps null as null and otherwise yields the member's
            // underlying number; the fiscal regime two lines below follows the same path.
            SetFor_RegimeTributarioContabil((int?)regimeTributarioContabilFornecedor);
            SetFor_Observacao(observacaoFornecedor);
            SetFor_RegimeTributarioFiscal((int?)regimeTributarioFiscalFornecedor);
            SetFor_ValorFreteGratis(valorFreteGratisFornecedor);
            SetFor_PrazoMedioEntrega(prazoMedioEntregaFornecedor);
            SetFor_CodigoBancoAgencia(codigoBancoAgenciaFornecedor);
            SetFor_NumeroContaCorrente(numeroContaCorrenteFornecedor);
            SetFor_Ativo(ativoInativo);
            SetFor_DataInclusao(dataInclusaoFornecedor);
            SetFor_DataAlteracao(dataAlteracaoFornecedor);
        }

        public void SetPes_Id(long idPessoa)
        {
            // The guard runs before the assignment; if it throws, pes_id keeps its previous value
            // and the constructor stops before any other field is set.
            Guard.ParaIdValido(idPessoa, "O código da pessoa não foi informado");

            this.pes_id = idPessoa;
        }

        public void SetCbo_Id(int? idCbo)
        {
            this.cbo_id = idCbo;
        }

        public void SetFor_Codigo(long codigoFornecedor)
        {
            this.for_codigo = codigoFornecedor;
        }

        public void SetFor_ValorMinimoCompra(decimal? valorMinimoCompraFornecedor)
        {
            this.for_valorminimocompra = valorMinimoCompraFornecedor;
        }

        /// <summary>
        /// Accepts any int or null, so a direct caller can store values outside
        /// RegimeTributarioContabil.
        /// </summary>
        public void SetFor_RegimeTributarioContabil(int? regimeTributarioContabilFornecedor)
        {
            this.for_regimetributariocontabil = regimeTributarioContabilFornecedor;
        }

        public void SetFor_Observacao(string observacaoFornecedor)
        {
            this.for_observacao = observacaoFornecedor;
        }

        public void SetFor_RegimeTributarioFiscal(int? regimeTributarioFiscalFornecedor)
        {
            this.for_regimetributariofiscal = regimeTributarioFiscalFornecedor;
        }

        public void SetFor_ValorFreteGratis(decimal? valorFreteGratisFornecedor)
        {
            this.for_valorfretegratis = valorFreteGratisFornecedor;
        }

        public void SetFor_PrazoMedioEntrega(int? prazoMedioEntregaFornecedor)
        {
            this.for_prazomedioentrega = prazoMedioEntregaFornecedor;
        }

        public void SetFor_CodigoBancoAgencia(string codigoBancoAgenciaFornecedor)
        {
            this.for_codigobancoagencia = codigoBancoAgenciaFornecedor;
        }

        public void SetFor_NumeroContaCorrente(string numeroContaCorrenteFornecedor)
        {
            this.for_numerocontacorrente = numeroContaCorrenteFornecedor;
        }

        public void SetFor_Ativo(bool ativoInativo)
        {
            this.for_ativo = ativoInativo;
        }

        /// <summary>
        /// Stored exactly as passed, including DateTime.MinValue if the caller passes default.
        /// </summary>
        public void SetFor_DataInclusao(DateTime dataInclusaoFornecedor)
        {
            this.for_datainclusao = dataInclusaoFornecedor;
        }

        public void SetFor_DataAlteracao(DateTime dataAlteracaoFornecedor)
        {
            this.for_dataalteracao = dataAlteracaoFornecedor;
        }
    }
}
