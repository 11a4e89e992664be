/*
 * Maps the Empresa table; emp_logo is raw bytes and emp_regimetributario is a plain int, so no
 * enum check applies on read or write.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Empresa")]
    public class Empresa
    {
        [PrimaryKey]
        public int emp_id { get; set; }
        public byte[] emp_logo { get; set; }
        public string emp_nomefantasia { get; set; }
        public string emp_razaosocial { get; set; }
        public int emp_regimetributario { get; set; }
    }
}
