/*
 * Login result holding a token, name, email, numeric code, an autenticado flag and an expiraEm
 * DateTime.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoLogin
    {
        public string token { get; set; }
        public string nome { get; set; }
        public string email { get; set; }
        public bool autenticado { get; set; }
        public long codigo { get; set; }
        public DateTime expiraEm { get; set; }
    }
}
