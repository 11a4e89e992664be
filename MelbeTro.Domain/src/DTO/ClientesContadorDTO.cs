/*
 * Summarizes one client company: id, legal and trade names, an int tax-regime code, a last-access
 * time and a period start and end, all three dates being nullable.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ClientesContadorDTO
    {
        public int emp_id { get; set; }
        public string emp_razaosocial { get; set; }
        public int emp_enquadramentofiscal { get; set; }
        /// <summary>
        /// Null means no value is recorded, which differs from a non-nullable DateTime that would
        /// read as DateTime.MinValue.
        /// </summary>
        public Nullable<DateTime> ultimo_acesso { get; set; }
        public Nullable<DateTime> emp_ultimoperiodonfini { get; set; }
        public Nullable<DateTime> emp_ultimoperiodonffim { get; set; }
        public string emp_nomefantasia { get; set; }
    }
}
