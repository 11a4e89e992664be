/*
 * Compact record for one pes_ entry, with pef_ and pej_ fields side by side in one object.
 * pes_fisicajuridica is a plain int that reads 0 when unset, and cli_vendasomenteavista reads
 * false.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.DTO
{
    public class PessoaDTO
    {
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public int pes_fisicajuridica { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pes_idestrangeiro { get; set; }
        public bool cli_vendasomenteavista { get; set; }
        public string pef_rg { get; set; }
        public string pej_nomefantasia { get; set; }
    }
}
