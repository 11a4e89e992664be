/*
 * SQLite-mapped BandeiraCartaoEmpresa row that pairs a loc_id with a bnd_id. It holds a default
 * rate and receipt days for both credit and debit, plus an optional ctc_id. The key is not
 * generated, so bce_id must come from the caller.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BandeiraCartaoEmpresa")]
    public class BandeiraCartaoEmpresa
    {
        [PrimaryKey]
        public long bce_id { get; set; }
        public string bce_cnpjcredenciadora { get; set; }
        public long loc_id { get; set; }
        public bool bce_ativo { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public int bce_nrodiasrecebimentocredito { get; set; }
        public int bce_nrodiasrecebimentodebito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        /// <summary>
        /// Same name and type as BandeiraCartao's key, but nothing here enforces that link.
        /// </summary>
        public int bnd_id { get; set; }
        /// <summary>
        /// Nullable, matching the long ctc_id of CategoriaContaGerencial, so a row may have no
        /// category.
        /// </summary>
        public long? ctc_id { get; set; }

        public BandeiraCartaoEmpresa()
        {
        }

        /// <summary>
        /// The parameters put the debit pair before the credit pair, unlike the property order.
        /// Swapping them still compiles, because days are int and rates are decimal in both pairs.
        /// </summary>
        public BandeiraCartaoEmpresa(long bce_id, long loc_id, int bnd_id, long? ctc_id, string bce_cnpjcredenciadora, string bce_nomecredenciadora, int bce_nrodiasrecebimentodebito, decimal bce_taxapadraodebito, int bce_nrodiasrecebimentocredito, decimal bce_taxapadraocredito, bool bce_ativo)
        {
            this.bce_id = bce_id;
            this.loc_id = loc_id;
            this.bnd_id = bnd_id;
            this.ctc_id = ctc_id;
            this.bce_cnpjcredenciadora = bce_cnpjcredenciadora;
            this.bce_nomecredenciadora = bce_nomecredenciadora;
            this.bce_nrodiasrecebimentodebito = bce_nrodiasrecebimentodebito;
            this.bce_taxapadraodebito = bce_taxapadraodebito;
            this.bce_nrodiasrecebimentocredito = bce_nrodiasrecebimentocredito;
            this.bce_taxapadraocredito = bce_taxapadraocredito;
            this.bce_ativo = bce_ativo;
        }
    }
}
