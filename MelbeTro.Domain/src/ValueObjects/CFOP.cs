/*
 * Holds a fiscal operation code (CFOP) that must be non-blank and exactly 4 characters long after
 * RetornaNumeros, and formats it with a dot after the first character, so 5102 becomes 5.102.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.ValueObjects {
    public class CFOP {
        public const int CfopMaxLength = 4;
        public string CodigoCfop { get; private set; }
        protected CFOP() { }
        public CFOP(string cfop) {
            cfop = cfop.RetornaNumeros();
            Guard.ParaNullOuEmBrancoMensagemPadrao(cfop, "CFOP");
            Guard.ValidarTamanhoString("CFOP", cfop, CfopMaxLength, CfopMaxLength);
            CodigoCfop = cfop;
        }
        public string GetCfopFormatado() {
            return CodigoCfop.Substring(0, 1) + "." + CodigoCfop.Substring(1);
        }
    }
}
