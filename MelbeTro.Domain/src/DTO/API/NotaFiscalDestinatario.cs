/*
 * Holds recipient data for a NotaFiscal: an optional person id, a physical or legal person code,
 * and plain strings for name, document and address, with the state registration, postal code and
 * email carried as InscricaoEstadual, CEP and Email value objects.
 */
namespace MelbeTro.Domain.DTO.API
{
    using MelbeTro.Domain.ValueObjects;

    public class NotaFiscalDestinatario
    {
        public long? pes_id { get; set; }

        /// <summary>
        /// Plain int here, so it reads 0 when unset; Cliente declares the same name as int?.
        /// </summary>
        public int pes_fisicajuridica { get; set; }

        public string ntf_nomedest { get; set; }

        public string ntf_cnpjcpfdest { get; set; }

        public InscricaoEstadual ntf_iedest { get; set; }

        public string ntf_idestrangeirodest { get; set; }

        public string ntf_logradourodest { get; set; }

        public string ntf_numeroenderecodest { get; set; }

        public string ntf_complementodest { get; set; }

        public string ntf_bairrodest { get; set; }

        public CEP ntf_cepdest { get; set; }

        public string ntf_ufdest { get; set; }

        public string ntf_telefonedest { get; set; }

        public Email ntf_emaildest { get; set; }
    }
}
