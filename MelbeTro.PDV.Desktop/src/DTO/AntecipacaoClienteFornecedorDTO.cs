/*
 * Describes a customer or supplier advance: location and person, the EntradaSaida direction,
 * dates, gift-voucher details, amount and a billing list. The nullable ids stay null when the
 * advance has no linked person, note or category.
 */
using MelbeTro.PDV.Desktop.Enums;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AntecipacaoClienteFornecedorDTO
    {
        public long? loc_id { get; set; }
        public long? pes_id { get; set; }
        public EntradaSaida acf_entradasaida { get; set; }
        public DateTime acf_datalancamento { get; set; }
        /// <summary>
        /// Null here means the advance has no validity date, unlike acf_datalancamento, which is
        /// always set.
        /// </summary>
        public DateTime? acf_datavalidade { get; set; }
        public bool acf_valepresente { get; set; }
        public long? ntf_id { get; set; }
        public string acf_observacao { get; set; }
        public string acf_nomepresenteado { get; set; }
        public string acf_codigovalepresente { get; set; }
        public decimal acf_valor { get; set; }
        public long? ctg_id { get; set; }

        public List<FaturamentoDTO> faturamento { get; set; }
    }
}
