/*
 * Result holder whose single constructor requires both values, so it cannot be built without them.
 * IdNotaFiscal may still be null. Both properties keep public setters, so they can change after
 * construction.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoGravarNotaFiscalDTO
    {
        public bool GravouBancoLocal { get; set; }

        public int? IdNotaFiscal { get; set; }

        public RetornoGravarNotaFiscalDTO(bool gravouBancoLocal, int? idNotaFiscal)
        {
            GravouBancoLocal = gravouBancoLocal;
            IdNotaFiscal = idNotaFiscal;
        }
    }
}
