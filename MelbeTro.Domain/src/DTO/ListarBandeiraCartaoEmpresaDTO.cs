/*
 * A row of bce_ settings joined with bnd_ fields. It holds separate day counts and standard rates
 * for the debito and credito variants.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListarBandeiraCartaoEmpresaDTO
    {
        public long bce_id { get; set; }
        public long loc_id { get; set; }
        public long ctc_id { get; set; }
        public int bnd_id { get; set; }
        public string bnd_nome { get; set; }
        /// <summary>
        /// bnd_logo carries raw bytes with no format field beside them, and it may be null.
        /// </summary>
        public byte[] bnd_logo { get; set; }
        public int bnd_tbandnfe { get; set; }
        public string bce_cnpjcredenciadora { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public int bce_nrodiasrecebimentodebito { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        public int bce_nrodiasrecebimentocredito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        /// <summary>
        /// bce_ativo defaults to false, so a row reads as inactive unless it is set.
        /// </summary>
        public bool bce_ativo { get; set; }
    }
}
