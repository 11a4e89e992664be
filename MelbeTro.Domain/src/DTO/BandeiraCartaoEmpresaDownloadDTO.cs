/*
 * Flat, fully non-nullable version of the card-brand setting columns, without the account, bank
 * text and rate-list fields of BandeiraCartaoEmpresaDTO. Any number left unset reads as 0 and
 * bce_ativo reads as false.
 */
namespace MelbeTro.Domain.DTO
{
    public class BandeiraCartaoEmpresaDownloadDTO
    {
        public long bce_id { get; set; }
        public long loc_id { get; set; }
        public int bnd_id { get; set; }
        /// <summary>
        /// A plain long, so an absent value cannot be told apart from an explicit 0.
        /// </summary>
        public long ctc_id { get; set; }
        public string bce_cnpjcredenciadora { get; set; }
        public string bce_nomecredenciadora { get; set;}
        public int bce_nrodiasrecebimentodebito { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        public int bce_nrodiasrecebimentocredito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        public bool bce_ativo { get; set; }
    }
}
