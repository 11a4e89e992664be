/*
 * Represents one entry of a table of ICMS payment obligation codes. The public constructor calls
 * the Set methods in order, and the code and description must pass Guard.ParaNullOuEmBranco before
 * they are stored. Unlike the adjustment table, it has no UF, and both of its dates are nullable
 * and stored without checks.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal
{
    public class TabelaCodigoIcmsRecolher54
    {
        /// <summary>
        /// This class never assigns tir_id, so a constructed instance holds 0 unless the private
        /// setter is written from outside.
        /// </summary>
        [DataMember]
        public int tir_id { get; private set; }
        [DataMember]
        public string tir_codigorecolhimento { private set; get; } //2 Código da Obrigação a Recolher
        [DataMember]
        public string tir_descricao { private set; get; } //3 Descrição da Obrigação a Recolher
        [DataMember]
        public DateTime? tir_datainicio { private set; get; } //4 Data Inicial (DDMMAAAA)
        [DataMember]
        public DateTime? tir_datafim { private set; get; } //5 Data Final (DDMMAAAA)

        /// <summary>
        /// Leaves both strings null and bypasses the Guard checks; only derived types or reflection
        /// can call it.
        /// </summary>
        protected TabelaCodigoIcmsRecolher54() { }

        public TabelaCodigoIcmsRecolher54(string codigoRecolhimento, string descricao, DateTime? dataInicial, DateTime? dataFinal)
        {
            this.SetTir_Recolhimento(codigoRecolhimento);
            this.SetTir_Descricao(descricao);
            this.SetTir_DataInicio(dataInicial);
            this.SetTir_DataFim(dataFinal);
        }

        public void SetTir_Recolhimento(string codigoRecolhimento)
        {
            Guard.ParaNullOuEmBranco(codigoRecolhimento, "O Código da Obrigação a Recolher não foi Informada");
            this.tir_codigorecolhimento = codigoRecolhimento;
        }

        public void SetTir_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A Descrição da Obrigação a Recolher não foi Informada");
            this.tir_descricao = descricao;
        }

        /// <summary>
        /// A null start date is accepted here, so an entry may carry no dates at all, and its end
        /// date is not compared with it.
        /// </summary>
        public void SetTir_DataInicio(DateTime? dataInicio)
        {
            this.tir_datainicio = dataInicio;
        }

        public void SetTir_DataFim(DateTime? dataFinal)
        {
            this.tir_datafim = dataFinal;
        }
    }
}
