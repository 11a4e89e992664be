/*
 * Customer record for PDV sync that flattens columns with the prefixes pes_, pef_, pej_ and cli_
 * into one object with no behavior.
 */
using System;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ClientePdvDTO 
    {
        public long cli_id { get; set; }
        public long pes_id { get; set; }
        public Nullable<long> cli_codigo { get; set; }
        /// <summary>
        /// String and string are the same type, so the alias difference has no effect.
        /// </summary>
        public String pes_nome { get; set; }
        /// <summary>
        /// Plain int that defaults to 0 when unset. Nothing here clears the pef_ or pej_ fields to
        /// match it, so both groups can hold values at once.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public String pes_idestrangeiro { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public Nullable<int> ecv_id { get; set; }
        public Nullable<System.DateTime> pef_datanascimento { get; set; }
        public string pef_sexo { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public Nullable<System.DateTime> pef_rgdataexpedicao { get; set; }
        public string pef_rguf { get; set; }
        public string pef_apelido { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_nomemae { get; set; }
        public Nullable<decimal> pef_renda { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt; flags such as this one and the cli_ flags below have three states,
        /// so a consumer must decide what null means rather than treating it as false.
        /// </summary>
        public Nullable<bool> pef_produtorrural { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_pessoacontato { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public Nullable<bool> cli_naoprotestar { get; set; }
        public Nullable<decimal> cli_valorlimitecredito { get; set; }
        public Nullable<System.DateTime> cli_validadelimitecred { get; set; }
        public string cli_observacao { get; set; }
        public Nullable<int> cli_regimetributariofiscal { get; set; }
        public Nullable<System.DateTime> cli_datainclusao { get; set; }
        public Nullable<System.DateTime> cli_dataalteracao { get; set; }
        public Nullable<bool> cli_vendasomenteavista { get; set; }
        public Nullable<decimal> cli_percdescontopadrao { get; set; }
        public Nullable<bool> cli_naogerardadosfiscais { get; set; }
    }
}
