/*
 * Holds one cnh_ record tied to a pef_id; its two dates are non-nullable, so an unset date reads
 * as DateTime.MinValue instead of null.
 */
using System;
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class PessoaCnhDTO
    {
        public int cnh_id { get; set; }

        public long pef_id { get; set; }

        public string cnh_numero { get; set; }

        public string cnh_categoria { get; set; }

        public DateTime cnh_dataemissao { get; set; }

        public DateTime cnh_datavencimento { get; set; }

    }
}
