/*
 * toc_id exists both directly and inside the TipoContato reference named tipo; both are nullable
 * and stored independently.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaOutroContato
    {
        public Boolean out_ativo { get; set; }
        public String out_descricao { get; set; }
        public Int32? toc_id { get; set; }
        public TipoContato tipo { get; set; }
    }

    public class TipoContato
    {
        public Int32? toc_id { get; set; }
    }
}
