/*
 * Five base/value pairs for PIS, COFINS, IRRF, INSS and CSLL. All are non-nullable decimals, so an
 * unset pair reads 0 and 0.
 */
using MelbeTro.Domain.Entities;
namespace MelbeTro.Domain.DTO
{
    public class RetencaoDTO
    {
        public decimal bcPis { get; set; }
        public decimal vlPis { get; set; }
        public decimal bcCofins { get; set; }
        public decimal vlCofins { get; set; }
        public decimal bcIrrf { get; set; }
        public decimal vlIrrf { get; set; }
        public decimal bcInss { get; set; }
        public decimal vlInss { get; set; }
        public decimal bcCsll{ get; set; }
        public decimal vlCsll{ get; set; }
    }
}
