/*
 * Holds one customer as a flat set of settable properties with no logic, grouped by the column
 * prefixes pes_, pef_, pej_, cli_, psc_ and pee_; both the CPF and the CNPJ fields sit side by
 * side on the same object.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class ClienteDTO
    {
        public int? Id { get; set; }
        public long? cli_id { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// This is the only number here that is not nullable, so an object that never sets it holds
        /// 0, while the other numbers, the dates and the flag stay null when unset.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string pef_sexo { get; set; }
        public string pef_rg { get; set; }
        public string pef_apelido { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_pessoacontato { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public int? ecv_id { get; set; }
        public decimal? cli_valorlimitecredito { get; set; }
        public string cli_observacao { get; set; }
        public bool? cli_vendasomenteavista { get; set; }
        public string psc_numero { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_bairro { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
    }
}
