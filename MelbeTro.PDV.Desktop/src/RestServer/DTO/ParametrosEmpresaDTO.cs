/*
 * Company parameters; only the promissory-note descriptive text is carried.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class ParametrosEmpresaDTO
    {
        public string par_descritivopromissoria { get; set; }
    }
}
