/*
 * icm_ativo is a plain Boolean while inativar is a separate nullable Int32; neither sets the
 * other, and listaOrigemDestino starts null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class TributacaoIcms
    {
        public Int32 emp_id { get; set; }
        public string icm_descricao { get; set; }
        public Boolean icm_ativo { get; set; }
        public Int64 icm_id { get; set; }
        public Int32? inativar { get; set; }
        public List<IcmsOrigemDestino> listaOrigemDestino { get; set; }
    }
}
