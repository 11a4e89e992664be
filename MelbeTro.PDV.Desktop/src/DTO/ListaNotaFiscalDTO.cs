/*
 * Flat record of ntf_ columns plus joined pes_, ven_ and ser_ fields, with a list of
 * NotaFiscalFormasPgtoDTO entries. Its only behavior is the parameterless constructor, which makes
 * formaPgto an empty list so callers can add to it or iterate it without a null check; an object
 * initializer or a deserializer can still replace it with null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaNotaFiscalDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// Id is a non-nullable int while ntf_id is a nullable long, so the two keys are unset in
        /// different ways: Id reads 0 and ntf_id reads null.
        /// </summary>
        public long? ntf_id { get; set; }
        public int? ClienteId { get; set; }
        public string pes_nome { get; set; }
        public long? ven_id { get; set; }
        public long? ser_id { get; set; }
        public int ntf_serie { get; set; }
        public int ntf_ambiente { get; set; }
        public int ntf_status { get; set; }
        /// <summary>
        /// The three DateTime fields are non-nullable, so an unset value is DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime ntf_dataemissao { get; set; }
        public DateTime ntf_datainclusao { get; set; }
        public DateTime ntf_dhsaient { get; set; }
        public int ntf_tipooperacao { get; set; }
        public long ntf_numero { get; set; }
        public string ntf_chavenfe { get; set; }
        public int ntf_identificadordestino { get; set; }
        public int ntf_tipoemissao { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_nomedest { get; set; }
        public string ntf_logradourodest { get; set; }
        public string ntf_numeroenderecodest { get; set; }
        public string ntf_bairrodest { get; set; }
        /// <summary>
        /// Unlike most int fields here, ntf_codigoibgemundest is nullable, so an absent value is
        /// null instead of 0.
        /// </summary>
        public int? ntf_codigoibgemundest { get; set; }
        public string ntf_municipiodest { get; set; }
        public string ntf_ufdest { get; set; }
        public string ntf_cepdest { get; set; }
        public int ntf_bacenpaisdest { get; set; }
        public string ntf_paisdest { get; set; }
        public string ntf_emaildest { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public string ntf_infadicionalfisco { get; set; }
        public string ntf_infcomplementar { get; set; }
        public string ntf_modelo { get; set; }
        public int? ntf_finalidade { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int ntf_tiponota { get; set; }
        public decimal ntf_valortotal { get; set; }
        public bool ntf_docfiscal { get; set; }
        public string ser_serie { get; set; }
        public int ser_numero { get; set; }
        public int idReferenciada { get; set; }
        public string ven_nome { get; set; }
        public List<NotaFiscalFormasPgtoDTO> formaPgto { get; set; }

        public ListaNotaFiscalDTO()
        {
            this.formaPgto = new List<NotaFiscalFormasPgtoDTO>();
        }
    }

}
