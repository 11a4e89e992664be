/*
 * Models a seller tied to a person and a local, and optionally to a user. It holds commission
 * percentages for cash and deferred sales, a discount rule and limit, an active flag and
 * commission formula settings. The constructor calls one setter per field in a fixed order. Only
 * the person, local and user ids are checked, through Guard.ParaIdValido; commissions, discount
 * data and formula fields are stored as given, nulls included. The navigation collections link the
 * seller to orders, quotes, invoices, price lists, conditional sales and service contracts.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Vendedor : EntidadeSincro
    {
        [DataMember]
        public Int64 ven_id { get; set; }
        [DataMember]
        public Int64 pes_id { get; private set; }
        [DataMember]
        public Int64 loc_id { get; private set; }
        [DataMember]
        public Int64? usu_id { get; private set; }
        [DataMember]
        public bool ven_externo { get; private set; }
        [DataMember]
        public decimal? ven_perccomissaoavista { get; private set; }
        [DataMember]
        public decimal? ven_perccomissaoaprazo { get; private set; }
        [DataMember]
        public bool ven_consideradesconto { get; private set; }
        [DataMember]
        public decimal? ven_maximodesconto { get; private set; }
        [DataMember]
        public bool ven_ativo { get; private set; }
        [DataMember]
        public string ven_formulacomissao { get; private set; }
        [DataMember]
        public int? ven_formacalculocomissao { get; private set; }
        /// <summary>
        /// Public setter with no check and no constructor parameter, so it stays null until it is
        /// set directly.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }
        /// <summary>
        /// No setter in this class writes ven_codigo, and the constructor leaves it null.
        /// </summary>
        [DataMember]
        public long? ven_codigo { get; private set; }

        /// <summary>
        /// None of these navigations is a DataMember, so contract serialization carries only the
        /// scalar fields.
        /// </summary>
        public virtual Pessoa Pessoa { get; set; }
        public virtual Local Local { get; set; }
        public virtual Usuario Usuario { get; set; }
        public virtual ICollection<RegiaoVenda> RegioesVendas { get; set; }
        public virtual ICollection<Pedido> Pedidos { get; set; }
        public virtual ICollection<Orcamento> Orcamentos { get; set; }
        public virtual ICollection<NotaFiscal> NotasFiscais { get; set; }
        public virtual ICollection<ListaPreco> ListaPreco { get; set; }
        public virtual ICollection<VendaCondicional> VendasCondicionais { get; set; }
        public virtual ICollection<ContratoServico> ContratoServico { get; set; }

        protected Vendedor()
        { }

        /// <summary>
        /// ven_id, codigo_integracao and ven_codigo are not parameters, so they keep their defaults
        /// after construction.
        /// </summary>
        public Vendedor(Int64 idPessoa, Int64 idLocal, Int64? idUsuario, bool vendedorExterno, decimal? percentualComissaoAVista, decimal? percentualComissaoAPrazo, bool consideraDesconto, decimal? maximoDesconto, bool ativoInativo, string formulaComissao, int? formaCalculoComissao)
        {
            SetPes_Id(idPessoa);
            SetLoc_Id(idLocal);
            SetUsu_Id(idUsuario);
            SetVen_Externo(vendedorExterno);
            SetVen_PercComissaoAVista(percentualComissaoAVista);
            SetVen_PercComissaoAPrazo(percentualComissaoAPrazo);
            SetVen_ConsiderarDesconto(consideraDesconto);
            SetVen_MaximoDesconto(maximoDesconto);
            SetVen_Ativo(ativoInativo);
            SetVen_FormulaComissao(formulaComissao);
            SetVen_FormaCalculoComissao(formaCalculoComissao);
        }
        /// <summary>
        /// A null argument skips both the check and the assignment, so usu_id keeps its current
        /// value, which is null on a new instance. A non-null id is checked by value before it is
        /// stored.
        /// </summary>
        public void SetUsu_Id(Int64? usuarioId)
        {
            if (usuarioId != null)
            {
                Guard.ParaIdValido(usuarioId.Value, "O código do usuário informado é inválido!");
                usu_id = usuarioId;
            }
        }
        public void SetPes_Id(Int64 idPessoa)
        {
            Guard.ParaIdValido(idPessoa, "O código da pessoa não foi informado!");
            pes_id = idPessoa;
        }
        public void SetLoc_Id(Int64 idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local não foi informado!");
            loc_id = idLocal;
        }
        public void SetVen_Externo(bool vendedorExterno)
        {
            ven_externo = vendedorExterno;
        }
        /// <summary>
        /// Percentages are stored without range checks, so a value such as 150 or -5 passes
        /// unchanged.
        /// </summary>
        public void SetVen_PercComissaoAVista(decimal? percentualComissaoAVista)
        {
            ven_perccomissaoavista = percentualComissaoAVista;
        }
        public void SetVen_PercComissaoAPrazo(decimal? percentualComissaoAPrazo)
        {
            ven_perccomissaoaprazo = percentualComissaoAPrazo;
        }
        public void SetVen_ConsiderarDesconto(bool consideraDesconto)
        {
            ven_consideradesconto = consideraDesconto;
        }
        public void SetVen_MaximoDesconto(decimal? maximoDesconto)
        {
            ven_maximodesconto = maximoDesconto;
        }
        public void SetVen_Ativo(bool ativoInativo)
        {
            ven_ativo = ativoInativo;
        }
        public void SetVen_FormulaComissao(string formulaComissao)
        {
            ven_formulacomissao = formulaComissao;
        }
        /// <summary>
        /// Stored as a plain nullable int with no enum or range check.
        /// </summary>
        public void SetVen_FormaCalculoComissao(int? formaCalculoComissao)
        {
            ven_formacalculocomissao = formaCalculoComissao;
        }
    }
}
