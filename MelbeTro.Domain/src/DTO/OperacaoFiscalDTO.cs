/*
 * Holds one record of ope_ settings, the tip_, ctg_, pis_ and icm_ fields joined to it, and a Cfop
 * list of CfopDTO that the constructor starts empty. The ope_calcula* booleans are independent
 * flags, and each is false unless set.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class OperacaoFiscalDTO
    {
        public OperacaoFiscalDTO()
        {
            Cfop = new List<CfopDTO>();
        }

        public long ope_id { get; set; }
        public long loc_id { get; set; }
        public int tip_id { get; set; }
        public long ctg_id { get; set; }
        public string ope_descricao { get; set; }
        public bool ope_ativo { get; set; }
        public bool ope_calculaicms { get; set; }
        public bool ope_calculaissqn { get; set; }
        public bool ope_calculapiscofins { get; set; }
        public bool ope_calculaipi { get; set; }
        public bool ope_calculaicmsst { get; set; }
        /// <summary>
        /// Int codes rather than enums, so the meaning of each value lives with the code that fills
        /// and reads them.
        /// </summary>
        public int ope_indicadorpresenca { get; set; }
        public bool ope_alteracontagerencial { get; set; }
        public bool ope_calculacomissao { get; set; }
        public int ope_tipoprecoutilizar { get; set; }
        public string tip_descricao { get; set; }
        public int tip_entradasaida { get; set; }
        public string ctg_descricao { get; set; }
        /// <summary>
        /// Nullable, unlike tip_id and ctg_id, so a record may carry no pis_ or icm_ link.
        /// </summary>
        public long? pis_id { get; set; }
        public string pis_descricao { get; set; }
        public long? icm_id { get; set; }
        public string icm_descricao { get; set; }
        public List<CfopDTO> Cfop { get; set; }
    }
}
