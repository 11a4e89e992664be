using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs
{
    /// <summary>
    /// Totais do IBS e da CBS.
    /// </summary>
    public class IBSCBSTot
    {
        public decimal vBCIBSCBS { get; set; }

        public gIBSTotal gIBS { get; set; }

        public gCBSTotal gCBS { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Ibs
{
    public class gIBSTotal
    {
        public gIBSUFTotal gIBSUF { get; set; }

        public gIBSMunTotal gIBSMun { get; set; }

        public decimal vIBS { get; set; }

        public decimal vCredPres { get; set; }

        public decimal vCredPresCondSus { get; set; }
    }

    public class gIBSUFTotal
    {
        public decimal vDif { get; set; }

        public decimal vDevTrib { get; set; }

        public decimal vIBSUF { get; set; }
    }

    public class gIBSMunTotal
    {
        public decimal vDif { get; set; }

        public decimal vDevTrib { get; set; }

        public decimal vIBSMun { get; set; }
    }
}

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Total.IbsCbs.Cbs
{
    public class gCBSTotal
    {
        public decimal vDif { get; set; }

        public decimal vDevTrib { get; set; }

        public decimal vCBS { get; set; }

        public decimal vCredPres { get; set; }

        public decimal vCredPresCondSus { get; set; }
    }
}
