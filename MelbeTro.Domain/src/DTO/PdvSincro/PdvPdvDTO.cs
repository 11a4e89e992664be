/*
 * Registration of one PDV terminal, mixing snake_case ids with PascalCase registration fields.
 * emp_id is int while pdv_id and loc_id are long, and NroCaixa may be null.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class PdvPdvDTO
    {
        public long pdv_id { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public Nullable<int> NroCaixa { get; set; }
        public string Cnpj { get; set; }
        public string NomeEmpresa { get; set; }
        public DateTime AtivadoEm { get; set; }
        public string NumeroRegistro { get; set; }
        public DateTime DataRegistro { get; set; }
    }
}
