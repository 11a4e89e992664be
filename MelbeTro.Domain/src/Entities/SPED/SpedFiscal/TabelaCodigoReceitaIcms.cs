/*
 * Represents one ICMS revenue code entry bound to a UF. The public constructor sends each value
 * through its Set method in order: UF, code and description go to Guard.ParaNullOuEmBranco before
 * they are stored, and both nullable dates are kept as given. Private setters keep later updates
 * on the same path.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal
{
    public class TabelaCodigoReceitaIcms
    {
        /// <summary>
        /// No method here sets tcr_id, so a constructed instance holds 0 until the private setter
        /// is written from outside.
        /// </summary>
        [DataMember]
        public int tcr_id { get; private set; }
        [DataMember]
        public string tcr_uf { private set; get; } //2 UF ao qual o registro está vinculado
        [DataMember]
        public string tcr_codigoreceita { private set; get; } //3 Código da Receita
        [DataMember]
        public string tcr_descricao { private set; get; } //4 Descrição da Receita
        [DataMember]
        public DateTime? tcr_datainicio { private set; get; } //5 Data Inicial (DDMMAAAA)
        [DataMember]
        public DateTime? tcr_datafim { private set; get; } //6 Data Final (DDMMAAAA)

        /// <summary>
        /// Skips every check, leaving uf, code and description null.
        /// </summary>
        protected TabelaCodigoReceitaIcms() { }

        public TabelaCodigoReceitaIcms(string uf, string codigoReceita, string descricao, DateTime? dataInicial, DateTime? dataFinal)
        {
            this.SetTcr_Uf(uf);
            this.SetTcr_CodigoReceita(codigoReceita);
            this.SetTcr_Descricao(descricao);
            this.SetTcr_DataInicio(dataInicial);
            this.SetTcr_DataFim(dataFinal);
        }

        public void SetTcr_Uf(string uf)
        {
            Guard.ParaNullOuEmBranco(uf, "A UF não foi Informada!");
            this.tcr_uf = uf;
        }

        public void SetTcr_CodigoReceita(string codigoReceita)
        {
            Guard.ParaNullOuEmBranco(codigoReceita, "O Código da Receita não foi Informado");
            this.tcr_codigoreceita = codigoReceita;
        }

        public void SetTcr_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A Descrição da Receita não foi Informada");
            this.tcr_descricao = descricao;
        }

        /// <summary>
        /// Neither date is validated, so a null date, or a dataFim earlier than dataInicio, is
        /// stored unchanged.
        /// </summary>
        public void SetTcr_DataInicio(DateTime? dataInicio)
        {
            this.tcr_datainicio = dataInicio;
        }

        public void SetTcr_DataFim(DateTime? dataFinal)
        {
            this.tcr_datafim = dataFinal;
        }
    }
}
