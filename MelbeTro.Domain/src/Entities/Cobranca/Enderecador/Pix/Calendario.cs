/*
 * Date and validity fields of a charge; the nullable dates stay null when the JSON omits them,
 * while expiracao defaults to 0.
 */
using System;
using Newtonsoft.Json;
using MelbeTro.Helpers.Converters;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class Calendario
    {
        public DateTime? criacao { get; set; }

        public DateTime? apresentacao { get; set; }
        public Int64 expiracao { get; set; }

        public DateTime? dataDeVencimento { get; set; }
        public long? validadeAposVencimento { get; set; }
    }
}
