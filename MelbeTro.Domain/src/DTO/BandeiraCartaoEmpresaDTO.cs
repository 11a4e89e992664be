/*
 * Groups one card-brand setting row with its joined account and bank text fields and an optional
 * list of installment rates. Most numeric and flag fields are nullable, so any of them may be
 * absent. The shape matches BandeiraCartaoEmpresaDownloadDTO for the shared columns, but that
 * class uses non-nullable types, so copying from here to there needs a rule for each null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class BandeiraCartaoEmpresaDTO
    {
        /// <summary>
        /// bce_id and loc_id may be null here but are plain long in
        /// BandeiraCartaoEmpresaDownloadDTO; reading .Value on a null Nullable&lt;long&gt; throws
        /// InvalidOperationException.
        /// </summary>
        public Nullable<long> bce_id { get; set; }
        public Nullable<long> loc_id { get; set; }
        public int bnd_id { get; set; }
        public string bce_cnpjcredenciadora { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public Nullable<int> bce_nrodiasrecebimentodebito { get; set; }
        public Nullable<decimal> bce_taxapadraodebito { get; set; }
        public Nullable<int> bce_nrodiasrecebimentocredito { get; set; }
        public Nullable<decimal> bce_taxapadraocredito { get; set; }
        public Nullable<bool> bce_ativo { get; set; }
        public string bnd_nome { get; set; }
        public Nullable<long> ctc_id { get; set; }
        public string ctc_numeroconta { get; set; }
        public string ctc_digitoverificadorconta { get; set; }
        public string ctc_numeroagencia { get; set; }
        public string ctc_digitoverificadoragencia { get; set; }
        public string ctc_descricao { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        /// <summary>
        /// This list is not initialized, so it stays null until assigned; check it before
        /// iterating, unlike ConciliacaoCartaoDTO, whose constructor creates its lists.
        /// </summary>
        public List<DadosTaxaCartaoCreditoParcelaDTO> taxasCartaoCreditoParcelados { get; set; }
    }
}
