/*
 * Wraps a postal code (CEP) as eight characters, stores an all-zero code when no input is given,
 * and renders it with a dash after the fifth character.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.ValueObjects {
    public class CEP {
        public const int CepMaxLength = 8;
        public string CodigoCep { get; private set; }
        protected CEP() { }
        public CEP(string cep) {
            // Null or empty input becomes the all-zero code instead of an error. Other input goes
            // through RetornaNumeros and must then be non-blank and exactly 8 long.
            if (!string.IsNullOrEmpty(cep)) {
                cep = cep.RetornaNumeros();
                Guard.ParaNullOuEmBrancoMensagemPadrao(cep, "CEP");
                Guard.ValidarTamanhoString("CEP", cep, CepMaxLength, CepMaxLength);
                CodigoCep = cep;
            } else {
                CodigoCep = "00000000";
            }
        }
        /// <summary>
        /// For example, 12345678 becomes 12345-678.
        /// </summary>
        public string GetCepFormatado() {
            return CodigoCep.Substring(0, 5) + "-" + CodigoCep.Substring(5);
        }
    }
}
