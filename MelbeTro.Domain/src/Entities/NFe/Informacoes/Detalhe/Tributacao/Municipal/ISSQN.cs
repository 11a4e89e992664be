/*
 * Describes the ISSQN group of a service item as a flat set of properties written to XML in
 * declaration order. Required amounts are non-nullable decimals and are always written.
 * Deductions, discounts, retention and the municipality and country codes are nullable, and each
 * has a ShouldSerialize method, so only filled ones appear. Every amount passes through
 * ValorHelper.Arredondar on set and on get, with 2 for values and 4 for vAliq.
 */
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Municipal
{
    /// <summary>
    /// ISSQN do item de serviço (grupo U).
    /// </summary>
    public class ISSQN
    {
        /// <summary>
        /// The first three fields are non-nullable and always written. The five nullable ones map
        /// to optional elements.
        /// </summary>
        private decimal _vBC;
        private decimal _vAliq;
        private decimal _vISSQN;
        private decimal? _vDeducao;
        private decimal? _vOutro;
        private decimal? _vDescIncond;
        private decimal? _vDescCond;
        private decimal? _vISSRet;

        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBC, 2); }
            set { this._vBC = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The rate uses 4, unlike the 2 used for every other amount in this class.
        /// </summary>
        public decimal vAliq
        {
            get { return ValorHelper.Arredondar(this._vAliq, 4); }
            set { this._vAliq = ValorHelper.Arredondar(value, 4); }
        }

        public decimal vISSQN
        {
            get { return ValorHelper.Arredondar(this._vISSQN, 2); }
            set { this._vISSQN = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// cMunFG is a non-nullable long and is always written, 0 included. cMun below is nullable
        /// and is omitted when null.
        /// </summary>
        public long cMunFG { get; set; }

        /// <summary>
        /// cListServ, cServico and nProcesso are strings, and XmlSerializer omits them when null.
        /// </summary>
        public string cListServ { get; set; }

        public decimal? vDeducao
        {
            get { return ValorHelper.Arredondar(this._vDeducao, 2); }
            set { this._vDeducao = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vOutro
        {
            get { return ValorHelper.Arredondar(this._vOutro, 2); }
            set { this._vOutro = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDescIncond
        {
            get { return ValorHelper.Arredondar(this._vDescIncond, 2); }
            set { this._vDescIncond = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDescCond
        {
            get { return ValorHelper.Arredondar(this._vDescCond, 2); }
            set { this._vDescCond = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vISSRet
        {
            get { return ValorHelper.Arredondar(this._vISSRet, 2); }
            set { this._vISSRet = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// The element is written as indISS, not under the property name.
        /// </summary>
        [XmlElement("indISS")]
        public IndicadorISS IndicadorIss { get; set; }

        public string cServico { get; set; }

        public long? cMun { get; set; }

        public int? cPais { get; set; }

        public string nProcesso { get; set; }

        /// <summary>
        /// Not nullable and without a ShouldSerialize method, so it is always written, its default
        /// enum value included.
        /// </summary>
        public indIncentivo indIncentivo { get; set; }

        /// <summary>
        /// Each ShouldSerialize method returns the HasValue of its property after Arredondar. For
        /// example, vDeducao left null gives false, and &lt;vDeducao&gt; is not written.
        /// </summary>
        public bool ShouldSerializevDeducao() { return vDeducao.HasValue; }

        public bool ShouldSerializevOutro() { return vOutro.HasValue; }

        public bool ShouldSerializevDescIncond() { return vDescIncond.HasValue; }

        public bool ShouldSerializevDescCond() { return vDescCond.HasValue; }

        public bool ShouldSerializevISSRet() { return vISSRet.HasValue; }

        public bool ShouldSerializecMun() { return cMun.HasValue; }

        public bool ShouldSerializecPais() { return cPais.HasValue; }
    }
}
