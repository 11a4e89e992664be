/*
 * Defines the local SQLite row for one point-of-sale terminal, held in the table "Pdv" through the
 * sqlite-net attributes. Each row has its own auto-incremented Id, separate from the pdv_id that
 * the full constructor takes. sqlite-net needs the parameterless constructor to build objects when
 * it reads rows. The full constructor copies each argument into the property of the same name and
 * leaves Id unset.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Pdv")]
    public class Pdv
    {
        /// <summary>
        /// Id is nullable, so a new object has no key until the database assigns one on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long ctc_id { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public bool pdv_ativado { get; set; }
        public long pdv_id { get; set; }
        /// <summary>
        /// The last pre-sale number and the last receipt number are nullable, so null stays
        /// distinct from 0.
        /// </summary>
        public long? pdv_nroultimadav { get; set; }
        public long? pdv_nroultimorecibo { get; set; }
        public long? ser_id { get; set; }
        public long? ser_idnfe { get; set; }
        public DateTime? AtivadoEm { get; set; }
        public int? NroCaixa { get; set; }
        public string Cnpj { get; set; }
        public string NomeEmpresa { get; set; }
        public string NumeroRegistro { get; set; }
        public DateTime DataRegistro { get; set; }
        public string pdv_versaoatualpdv { get; set; }

        public Pdv()
        {
        }

        /// <summary>
        /// The parameters come in a different order from the properties, so callers must match by
        /// name. Id is never assigned here.
        /// </summary>
        public Pdv(long pdv_id, int emp_id, long loc_id, int? NroCaixa, string Cnpj, string NomeEmpresa, DateTime? AtivadoEm, string NumeroRegistro, DateTime DataRegistro, long? ser_id, long ctc_id, bool pdv_ativado, long? pdv_nroultimadav, long? pdv_nroultimorecibo, string pdv_versaoatualpdv, long? ser_idnfe)
        {
            this.pdv_id = pdv_id;
            this.emp_id = emp_id;
            this.loc_id = loc_id;
            this.NroCaixa = NroCaixa;
            this.Cnpj = Cnpj;
            this.NomeEmpresa = NomeEmpresa;
            this.AtivadoEm = AtivadoEm;
            this.NumeroRegistro = NumeroRegistro;
            this.DataRegistro = DataRegistro;
            this.ser_id = ser_id;
            this.ctc_id = ctc_id;
            this.pdv_ativado = pdv_ativado;
            this.pdv_nroultimadav = pdv_nroultimadav;
            this.pdv_nroultimorecibo = pdv_nroultimorecibo;
            this.pdv_versaoatualpdv = pdv_versaoatualpdv;
            this.ser_idnfe = ser_idnfe;
        }
    }
}
