/*
 * Lays out the IBS and CBS totals as a tree spread over three namespaces: IBSCBSTot holds the base
 * plus the gIBS and gCBS groups, and gIBS splits further into state and municipal groups. Every
 * amount is a non-nullable decimal passed through ValorHelper.Arredondar with 2 on set and on get.
 * No class has ShouldSerialize methods, so each amount is always written, an unset one from a zero
 * field. Only the nested groups are optional: a null gIBS, gCBS, gIBSUF or gIBSMun writes no
 * element.
 */
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs
{
    /// <summary>
    /// Totais do IBS e da CBS.
    /// </summary>
    public class IBSCBSTot
    {
        /// <summary>
        /// The one base amount for both taxes. The groups below carry their own amounts but no
        /// base.
        /// </summary>
        private decimal _vBCIBSCBS;

        public decimal vBCIBSCBS
        {
            get { return ValorHelper.Arredondar(this._vBCIBSCBS, 2); }
            set { this._vBCIBSCBS = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Property names set the element names, so a gIBSTotal is written as &lt;gIBS&gt; and a
        /// gCBSTotal as &lt;gCBS&gt;.
        /// </summary>
        public gIBSTotal gIBS { get; set; }

        public gCBSTotal gCBS { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs
{
    public class gIBSTotal
    {
        private decimal _vIBS;
        private decimal _vCredPres;
        private decimal _vCredPresCondSus;

        /// <summary>
        /// Declared before vIBS, so the state and municipal groups come before the IBS amount in
        /// the XML. Reordering the properties changes the element order.
        /// </summary>
        public gIBSUFTotal gIBSUF { get; set; }

        public gIBSMunTotal gIBSMun { get; set; }

        /// <summary>
        /// Stored on its own and not summed from gIBSUF and gIBSMun here, so the caller keeps the
        /// three consistent.
        /// </summary>
        public decimal vIBS
        {
            get { return ValorHelper.Arredondar(this._vIBS, 2); }
            set { this._vIBS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCredPres
        {
            get { return ValorHelper.Arredondar(this._vCredPres, 2); }
            set { this._vCredPres = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCredPresCondSus
        {
            get { return ValorHelper.Arredondar(this._vCredPresCondSus, 2); }
            set { this._vCredPresCondSus = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// The state part of the IBS. It shares the names vDif and vDevTrib with gIBSMunTotal and
    /// gCBSTotal, but each group keeps its own values.
    /// </summary>
    public class gIBSUFTotal
    {
        private decimal _vDif;
        private decimal _vDevTrib;
        private decimal _vIBSUF;

        public decimal vDif
        {
            get { return ValorHelper.Arredondar(this._vDif, 2); }
            set { this._vDif = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vDevTrib
        {
            get { return ValorHelper.Arredondar(this._vDevTrib, 2); }
            set { this._vDevTrib = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vIBSUF
        {
            get { return ValorHelper.Arredondar(this._vIBSUF, 2); }
            set { this._vIBSUF = ValorHelper.Arredondar(value, 2); }
        }
    }

    /// <summary>
    /// The municipal counterpart of gIBSUFTotal, with the same layout and vIBSMun in place of
    /// vIBSUF.
    /// </summary>
    public class gIBSMunTotal
    {
        private decimal _vDif;
        private decimal _vDevTrib;
        private decimal _vIBSMun;

        public decimal vDif
        {
            get { return ValorHelper.Arredondar(this._vDif, 2); }
            set { this._vDif = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vDevTrib
        {
            get { return ValorHelper.Arredondar(this._vDevTrib, 2); }
            set { this._vDevTrib = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vIBSMun
        {
            get { return ValorHelper.Arredondar(this._vIBSMun, 2); }
            set { this._vIBSMun = ValorHelper.Arredondar(value, 2); }
        }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs
{
    /// <summary>
    /// The CBS group carries vDif and vDevTrib directly, with no state or municipal split, plus its
    /// own vCredPres and vCredPresCondSus, which are separate from those in gIBSTotal.
    /// </summary>
    public class gCBSTotal
    {
        private decimal _vDif;
        private decimal _vDevTrib;
        private decimal _vCBS;
        private decimal _vCredPres;
        private decimal _vCredPresCondSus;

        public decimal vDif
        {
            get { return ValorHelper.Arredondar(this._vDif, 2); }
            set { this._vDif = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vDevTrib
        {
            get { return ValorHelper.Arredondar(this._vDevTrib, 2); }
            set { this._vDevTrib = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCBS
        {
            get { return ValorHelper.Arredondar(this._vCBS, 2); }
            set { this._vCBS = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCredPres
        {
            get { return ValorHelper.Arredondar(this._vCredPres, 2); }
            set { this._vCredPres = ValorHelper.Arredondar(value, 2); }
        }

        public decimal vCredPresCondSus
        {
            get { return ValorHelper.Arredondar(this._vCredPresCondSus, 2); }
            set { this._vCredPresCondSus = ValorHelper.Arredondar(value, 2); }
        }
    }
}
