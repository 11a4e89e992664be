/*
 * Describes one layout version of a SPED file type, valid between a start date and an end date.
 * The constructor sets each field through a setter that first calls a Guard method, so every
 * constructor argument is checked before it is stored. ver_id has no setter here and stays zero
 * after construction.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VersaoSped
    {
        [DataMember]
        public int ver_id { get; private set; }
        /// <summary>
        /// Kept as a plain int, limited by SetVer_TipoSped to bounds 1 and 3.
        /// </summary>
        [DataMember]
        public int ver_tiposped { get; private set; }
        [DataMember]
        public DateTime ver_datainicio { get; private set; }
        [DataMember]
        public DateTime ver_datafim { get; private set; }
        [DataMember]
        public string ver_layout { get; private set; }
        [DataMember]
        public string ver_versao { get; private set; }

        protected VersaoSped()
        { }

        public VersaoSped(int tipoSped, DateTime dataInicioLayout, DateTime dataFimLayout, string codigoLayout, string codigoVersao)
        {
            SetVer_TipoSped(tipoSped);
            SetVer_DataInicio(dataInicioLayout);
            SetVer_DataFim(dataFimLayout);
            SetVer_Layout(codigoLayout);
            SetVer_Versao(codigoVersao);
        }

        /// <summary>
        /// Two checks run in sequence: Guard.ParaIdValido first, then Guard.ValidarValoresEntre
        /// with bounds 1 and 3. For example, 2 lies within those bounds and 5 lies outside them.
        /// </summary>
        public void SetVer_TipoSped(int tipoSped)
        {
            Guard.ParaIdValido(tipoSped, "O código do Tipo de SPED não foi informado!");
            Guard.ValidarValoresEntre(tipoSped, 1, 3, "O codigo do Tipo de SPED está invalido!");
            ver_tiposped = tipoSped;
        }
        /// <summary>
        /// The date is converted with ToString before the blank check, because that guard takes a
        /// string. Nothing checks the order of the start and end dates.
        /// </summary>
        public void SetVer_DataInicio(DateTime dataInicioLayout)
        {
            Guard.ParaNullOuEmBranco(dataInicioLayout.ToString(), "A data Inicial da versão do SPED não foi informado!");
            ver_datainicio = dataInicioLayout;
        }
        public void SetVer_DataFim(DateTime dataFimLayout)
        {
            Guard.ParaNullOuEmBranco(dataFimLayout.ToString(), "A data Final da versão do SPED não foi informado!");
            ver_datafim = dataFimLayout;
        }
        public void SetVer_Layout(string codigoLayout)
        {
            Guard.ParaNullOuEmBranco(codigoLayout, "O código do layout do SPED não foi informado!");
            ver_layout = codigoLayout;
        }
        public void SetVer_Versao(string codigoVersao)
        {
            Guard.ParaNullOuEmBranco(codigoVersao, "O código da versão do SPED não foi informado!");
            ver_versao = codigoVersao;
        }
    }
}
