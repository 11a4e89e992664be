/*
 * Result fields for IBS and CBS. The base, state IBS rate and value, and CBS rate and value are
 * non-nullable (0 if unset). The municipal IBS, effective-rate and reduction fields are nullable
 * and may stay null.
 */
using MelbeTro.Domain.Entities;
namespace MelbeTro.Domain.DTO
{
    public class RetornoIBSCBS
    {
        public decimal ret_baseIbsCbs { get; set; }
        public decimal ret_aliqIbsUf { get; set; }
        public decimal ret_valorIbsUf { get; set; }
        public decimal? ret_aliqIbsMun { get; set; }
        public decimal? ret_valorIbsMun { get; set; }
        public decimal? ret_aliqEfetivaCbs { get; set; }
        public decimal? ret_percReducaoCbs { get; set; }
        public decimal? ret_percReducaoIbs { get; set; }
        public decimal? ret_aliqEfetivaIbsUf { get; set; }
        public decimal ret_aliqCbs { get; set; }
        public decimal ret_valorCbs { get; set; }
    }
}
