/*
 * Carries ids plus four enum-typed members. An unset enum reads as its 0 value whether or not a
 * named member has that value, so Enum.IsDefined can check one before it is trusted.
 */
using System;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.DTO
{
    public class OperacaoNotaFiscalDTO
    {
        public Int64 ope_id { get; set; }

        public int tip_id { get; set; }

        public TipoOperacaoNotaFiscal tip_entradasaida { get; set; }

        public IndicadorPresenca ope_indicadorpresenca { get; set; }

        public FinalidadeNfe tip_finalidadenfe { get; set; }

        public TipoNota ntf_tiponota { get; set; }

        public Int64 ctg_id { get; set; }
    }
}
