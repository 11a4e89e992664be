/*
 * Stores one card brand's setup for a local: it links a local, a card brand and a checking
 * account, and keeps the credenciadora's CNPJ and name plus the settlement days and default rate
 * for debit and for credit. The public constructor passes each argument through its matching Set
 * method in a fixed order, and only the three id setters run a guard. The protected parameterless
 * constructor runs none of them. The class derives from EntidadeSincro, and neither constructor
 * fills the virtual navigation properties or collections.
 */
using System.Collections.Generic;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    public class BandeiraCartaoEmpresa : EntidadeSincro
    {        
        /// <summary>
        /// The constructor never assigns bce_id, so a new object keeps 0 here until it is set
        /// directly.
        /// </summary>
        public long bce_id { get; set; }
        public long loc_id { get; set; }
        public int bnd_id { get; set; }
        public long ctc_id { get; set; }
        
        /// <summary>
        /// SetBce_cnpjCredenciadora stores the CNPJ value object as given without any check, so
        /// null is accepted.
        /// </summary>
        public CNPJ bce_cnpjcredenciadora { get; set; }
        public string bce_nomecredenciadora { get; set; }

        /// <summary>
        /// Neither the day counts nor the rates are range-checked, so zero or negative values are
        /// stored unchanged.
        /// </summary>
        public int bce_nrodiasrecebimentodebito { get; set; }
        public decimal bce_taxapadraodebito { get; set; }

        public int bce_nrodiasrecebimentocredito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }

        public bool bce_ativo { get; set; }
        
        #region Relações de Navegabilidade

        public virtual Local Local { get; set; }

        public virtual BandeiraCartao BandeiraCartao { get; set; }

        public virtual ContaCorrente ContaCorrente { get; set; }

        /// <summary>
        /// Neither constructor creates these collections, so on a freshly built object they are
        /// null until assigned.
        /// </summary>
        public virtual ICollection<TaxasBandeirasFaturamento> TaxasBandeirasFaturamento { get; set; }

        public virtual ICollection<RecebimentoCartao> RecebimentosCartao { get; set; }

        public virtual ICollection<HistoricoConciliacaoCartao> HistoricosConciliacaoCartao { get; set; }
        public virtual ICollection<TaxasCartaoCreditoParcelado> TaxasCartaoCreditoParcelados { get; set; }

        #endregion

        /// <summary>
        /// Construtor do EF
        /// </summary>
        protected BandeiraCartaoEmpresa() { }

        /// <summary>
        /// Construtor para criação de um novo objeto 
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity",
            Justification = "Validar muitos campos de entrada")]        
        public BandeiraCartaoEmpresa(long codigoLocal, int bandeiraCartaoId, long contaCorrenteId,
            CNPJ cnpjCredenciadora, string nomeCredenciadora, int diasRecebimentoDebito,
            decimal taxaPadraoDebito, int diasRecebimentoCredito, decimal taxaPadraoCredito, bool ativo)
        {
            // The three guarded id setters run first, so if a guard throws, construction stops
            // before any later field is assigned.
            SetLoc_id(codigoLocal);
            SetBnd_id(bandeiraCartaoId);
            SetCtc_id(contaCorrenteId);
            // From here on the setters assign their values directly without validation.
            SetBce_cnpjCredenciadora(cnpjCredenciadora);
            SetBce_nomeCredenciadora(nomeCredenciadora);
            SetBce_nroDiasRecebimentoDebito(diasRecebimentoDebito);
            SetBce_taxaPadraoDebito(taxaPadraoDebito);
            SetBce_nroDiasRecebimentoCredito(diasRecebimentoCredito);
            SetBce_taxaPadraoCredito(taxaPadraoCredito);
            SetBce_ativo(ativo);
        }

        public void SetBce_ativo(bool ativo)
        {
            bce_ativo = ativo;
        }

        public void SetBce_taxaPadraoCredito(decimal taxaPadraoCredito)
        {
            bce_taxapadraocredito = taxaPadraoCredito;
        }

        public void SetBce_nroDiasRecebimentoCredito(int diasRecebimentoCredito)
        {
            bce_nrodiasrecebimentocredito = diasRecebimentoCredito;
        }

        public void SetBce_taxaPadraoDebito(decimal taxaPadraoDebito)
        {
            bce_taxapadraodebito = taxaPadraoDebito;
        }

        public void SetBce_nroDiasRecebimentoDebito(int diasRecebimentoDebito)
        {
            bce_nrodiasrecebimentodebito = diasRecebimentoDebito;
        }

        /// <summary>
        /// Unlike the Boleto entities, the name is not guarded, so null or blank text is stored.
        /// </summary>
        public void SetBce_nomeCredenciadora(string nomeCredenciadora)
        {
            bce_nomecredenciadora = nomeCredenciadora;
        }

        public void SetBce_cnpjCredenciadora(CNPJ cnpjCredenciadora)
        {
            bce_cnpjcredenciadora = cnpjCredenciadora;
        }

        public void SetCtc_id(long contaCorrenteId)
        {
            // The guard runs before the assignment, so if it throws, ctc_id keeps its previous
            // value.
            Guard.ParaIdValido(contaCorrenteId, "A conta corrente  deve ser informada!");
            ctc_id = contaCorrenteId;
        }

        public void SetBnd_id(int bandeiraCartaoId)
        {
            // bnd_id is an int while loc_id and ctc_id are long, and the same ParaIdValido guard
            // is called for both widths.
            Guard.ParaIdValido(bandeiraCartaoId, "A bandeira de cartão deve ser informada!");
            bnd_id = bandeiraCartaoId;
        }

        public void SetLoc_id(long codigoLocal)
        {
            Guard.ParaIdValido(codigoLocal, "O código do local/filial deve ser informado!");
            loc_id = codigoLocal;
        }        
    }
}
