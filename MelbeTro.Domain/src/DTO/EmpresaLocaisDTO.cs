using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Empresa com os locais dela a que o usuário tem acesso.
    /// </summary>
    public class EmpresaLocaisDTO
    {
        public int emp_id { get; set; }
        public string emp_nomefantasia { get; set; }
        public string emp_razaosocial { get; set; }
        public bool emp_ativa { get; set; }
        public List<LocaisDTO> Locais { get; set; }

        public EmpresaLocaisDTO()
        {
            Locais = new List<LocaisDTO>();
        }
    }
}
