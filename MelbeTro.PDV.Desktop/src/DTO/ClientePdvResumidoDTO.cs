/*
 * Flat property bag with no behavior: ids, a name, document strings, address strings and two
 * nullable flags, all settable.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ClientePdvResumidoDTO
    {
        /// <summary>
        /// Id is a nullable int, separate from the non-null long pes_id and cli_id, so it can stay
        /// null while those hold values.
        /// </summary>
        public int? Id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public long cli_id { get; set; }
        public DateTime? cli_dataalteracao { get; set; }
        /// <summary>
        /// Plain int, so it reads 0 when never set.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string psc_numero { get; set; }
        /// <summary>
        /// Nullable bools: null is distinct from false, so readers must decide how to treat an
        /// unset value.
        /// </summary>
        public bool? cli_naogerardadosfiscais { get; set; }
        public bool? cli_vendasomenteavista { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_uf { get; set; }
        public string pee_bairro { get; set; }
        public string pee_cidade { get; set; }
        public string pee_cep { get; set; }
        public string cid_ibge { get; set; }
    }
}
