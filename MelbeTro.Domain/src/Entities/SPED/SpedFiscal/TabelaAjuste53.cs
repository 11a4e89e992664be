/*
 * Represents one adjustment table entry built from its UF, code, description and dates. The public
 * constructor routes every value through the Set methods: the three strings go to
 * Guard.ParaNullOuEmBranco before they are stored, and both dates are stored as given. Because the
 * setters are private, later changes also pass through these methods, so they get the same checks.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal
{
    public class TabelaAjuste53
    {
        /// <summary>
        /// No method here assigns taj_id, so an instance built by the public constructor keeps 0
        /// until something writes the private setter.
        /// </summary>
        [DataMember]
        public int taj_id { get; private set; }
        [DataMember]
        public string taj_uf { private set; get; } //2 UF ao qual o registro está vinculado
        [DataMember]
        public string taj_codigoajuste { private set; get; } //3 Código da Apuração
        [DataMember]
        public string taj_descricao { private set; get; } //4 Descrição da Apuração
        [DataMember]
        public DateTime taj_datainicio { private set; get; } //5 Data Inicial (DDMMAAAA)
        [DataMember]
        public DateTime? taj_datafim { private set; get; } //6 Data Final (DDMMAAAA)

        /// <summary>
        /// Neither constructor initializes this collection, so it is null until it is assigned.
        /// </summary>
        public virtual ICollection<OperacaoDebitoCredito> OperacoesDebitoCredito { get; set; }

        /// <summary>
        /// Skips every Set method and Guard check, leaving all strings null; only derived types or
        /// reflection can call it.
        /// </summary>
        protected TabelaAjuste53() { }

        /// <summary>
        /// UF is checked first, then the code, then the description; the dates are not checked, and
        /// nothing requires dataFinal to come after dataInicial.
        /// </summary>
        public TabelaAjuste53(string uf, string codigoAjuste, string descricao, DateTime dataInicial, DateTime? dataFinal)
        {
            this.SetTaj_Uf(uf);
            this.SetTaj_CodigoAjuste(codigoAjuste);
            this.SetTaj_Descricao(descricao);
            this.SetTaj_DataInicio(dataInicial);
            this.SetTaj_DataFim(dataFinal);
        }

        public void SetTaj_Uf(string uf)
        {
            Guard.ParaNullOuEmBranco(uf, "A UF do Ajuste não foi Informada!");
            this.taj_uf = uf;
        }

        public void SetTaj_CodigoAjuste(string codigoAjuste)
        {
            Guard.ParaNullOuEmBranco(codigoAjuste, "O Código do Ajuste não foi Informado");
            this.taj_codigoajuste = codigoAjuste;
        }

        public void SetTaj_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A Descrição do Ajuste não foi Informada");
            this.taj_descricao = descricao;
        }

        public void SetTaj_DataInicio(DateTime dataInicio)
        {
            this.taj_datainicio = dataInicio;
        }

        /// <summary>
        /// A null end date is accepted and stored unchanged.
        /// </summary>
        public void SetTaj_DataFim(DateTime? dataFinal)
        {
            this.taj_datafim = dataFinal;
        }
    }
}
