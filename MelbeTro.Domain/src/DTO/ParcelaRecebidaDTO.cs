/*
 * A row that joins one prc_ with an mcc_ movement, plus ctc_, ctg_ and pes_ labels.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelaRecebidaDTO
    {
        public long mcc_id { get; set; }
        public long prc_id { get; set; }
        public decimal prc_valor { get; set; }
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricaoResumida { get; set; }
        /// <summary>
        /// mcc_valor and prc_valor are both stored. Nothing here relates them to ValorPagoParcela
        /// or to the juros, multa and desconto values.
        /// </summary>
        public decimal mcc_valor { get; set; }
        public int mcc_entradasaida { get; set; }
        /// <summary>
        /// mcc_estornado defaults to false, so a row reads as not estornado unless it is set.
        /// </summary>
        public bool mcc_estornado { get; set; }
        public DateTime mcc_dataHora { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public string mcc_numerodocumento { get; set; }
        /// <summary>
        /// prc_numeroparcela is nullable here, though it is non-nullable in ParcelasDTO.
        /// </summary>
        public int? prc_numeroparcela { get; set; }
        public decimal? mcc_valorjuros { get; set; }
        public decimal? mcc_valormulta { get; set; }
        public decimal? mcc_valordesconto { get; set; }
        public decimal? ValorPagoParcela { get; set; } //Propriedade criada para listar a parcela recebida.
    }
}
