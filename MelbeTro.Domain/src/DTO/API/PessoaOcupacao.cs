/*
 * cbo_id appears both on PessoaOcupacao and inside its CBO object, each nullable and set
 * separately.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaOcupacao
    {
        public Int32? cbo_id { get; set; }
        public Boolean poc_principal { get; set; }
        public CBO cbo { get; set; }
    }

    public class CBO
    {
        public Int32? cbo_id { get; set; }
    }

}
