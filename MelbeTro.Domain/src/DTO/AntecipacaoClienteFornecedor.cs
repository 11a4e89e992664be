/*
 * Describes an advance entry: optional owner ids, an EntradaSaida direction, posting and validity
 * dates, a gift-voucher flag with its code, an optional link to a NotaFiscal through ntf_id, and
 * the amount with optional payment ids.
 */
using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class AntecipacaoClienteFornecedor
    {
        public long? emp_id { get; set; }

        public long? loc_id { get; set; }

        public long? pes_id { get; set; }

        public EntradaSaida acf_entradasaida { get; set; }

        public DateTime acf_datalancamento { get; set; }

        public DateTime acf_datavalidade { get; set; }

        public bool acf_valepresente { get; set; }

        public long? ntf_id { get; set; }

        public string acf_codigovalepresente { get; set; }

        public string acf_observacao { get; set; }

        public decimal acf_valor { get; set; }

        public long? fpg_id { get; set; }

        public long? cpg_id { get; set; }
    }
}
