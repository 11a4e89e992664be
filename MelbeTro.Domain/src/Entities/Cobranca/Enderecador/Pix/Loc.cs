/*
 * A location record; id and criacao are nullable, so absent JSON values stay null instead of 0 or
 * DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;
using MelbeTro.Helpers.Converters;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class Loc
    {
        public Int32? id { get; set; }
        public string location { get; set; }

        public string tipoCob { get; set; }

        public DateTime? criacao { get; set; }
    }
}
