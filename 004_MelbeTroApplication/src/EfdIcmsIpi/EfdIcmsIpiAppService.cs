namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Base of the EFD ICMS/IPI register builders (MontaRegistro*AppService). The builders are
    /// static and take nothing from it; the assembly of the whole file
    /// (IEfdIcmsIpiAppService.GerarEfdIcmsIpi) is not written yet.
    /// </summary>
    public class EfdIcmsIpiAppService
    {
    }
}
