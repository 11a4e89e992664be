/*
 * Two payment response shapes. StoneResponseDTO has upper-case text fields for authorization, NSU,
 * brand, value, type and installments. The nested StoneRaw has lower-case raw fields. Every value,
 * amounts included, is a string.
 */
namespace MelbeTro.PDV.Desktop.DTO.Stone {
    public class StoneResponseDTO {
        public string AUTORIZACAO { get; set; }
        public string NSU { get; set; }

        public string BANDEIRA { get; set; }
        public string VALOR { get; set; }
        public string TIPO { get; set; }
        public string PARCELAS { get; set; }

        /// <summary>
        /// Null unless assigned; the constructor does not create it.
        /// </summary>
        public StoneRaw RAW { get; set; }

        public StoneResponseDTO() { }
    }

    public class StoneRaw {
        public string amount { get; set; }
        public string type { get; set; }
        public string brand { get; set; }
        public string authorization_code { get; set; }
        public string authorization_date_time { get; set; }
        public string pan { get; set; }
    }
}
