/*
 * Two parallel groups, nco_ and nps_, each holding a string cst code, a base, a rate and an
 * amount, all but the code nullable. Nothing here computes an amount from its base and rate.
 */
namespace MelbeTro.Domain.DTO
{
    public class PisCofinsDTO
    {
        public string nco_cstcofins { get; set; }

        public decimal? nco_valorbccofins { get; set; }

        public decimal? nco_perccofins { get; set; }

        public decimal? nco_valorcofins { get; set; }

        public string nps_cstpis { get; set; }

        public decimal? nps_valorbcpis { get; set; }

        public decimal? nps_percpis { get; set; }

        public decimal? nps_valorpis { get; set; }
    }
}
