using MelbeTro.Helpers;

namespace MelbeTro.Domain.ValueObjects {
    public class NCM {
        public const int NcmMaxLength = 8;
        public string CodigoNcm { get; private set; }
        protected NCM() { }
        /// <summary>
        /// Keeps only the digits; null or empty input becomes eight zeros, like CEP.
        /// </summary>
        public NCM(string ncm) {
            if (!string.IsNullOrEmpty(ncm)) {
                ncm = ncm.RetornaNumeros();
                Guard.ParaNullOuEmBrancoMensagemPadrao(ncm, "NCM");
                Guard.ValidarTamanhoString("NCM", ncm, 1, NcmMaxLength);
                CodigoNcm = ncm;
            } else {
                CodigoNcm = "00000000";
            }
        }
        public override string ToString() {
            return CodigoNcm;
        }
    }
}
