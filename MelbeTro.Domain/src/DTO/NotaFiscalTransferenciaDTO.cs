using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Transfer invoice header with its recipient data and items.
    /// </summary>
    public class NotaFiscalTransferenciaDTO
    {
        public long ntf_id { get; set; }
        public long loc_id { get; set; }
        public long ser_id { get; set; }
        public string ser_serie { get; set; }
        public int ser_numero { get; set; }

        // Tipo de ambiente [1-homologacao|2-producao]
        public int ntf_ambiente { get; set; }
        // Status da nota [1-em aberto|2-processando|3-concluida|4-cancelada|5-danfeimpresso]
        public int ntf_status { get; set; }
        // Data de emissão da nota
        public DateTime ntf_dataemissao { get; set; }
        // Numero da nota
        public long ntf_numero { get; set; }
        // Número da saída da mercadoria
        public int ntf_identificadordestino { get; set; }

        // Tipo de operação realizada[nota fiscal de entrada|nota fiscal de saida | nota fiscal de transferencia]
        public int ntf_tipoemissao { get; set; }

        /// <summary>
        /// destino
        /// </summary>

        public long localDestino { get; set; }
        /// <summary>
        /// Holds either a CNPJ or a CPF, so code reading it must accept both lengths.
        /// </summary>
        public string ntf_cnpjcpfdest { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_nomedest { get; set; }
        public string ntf_logradourodest { get; set; }
        public string ntf_numeroenderecodest { get; set; }
        public string ntf_complementodest { get; set; }
        public string ntf_bairrodest { get; set; }
        /// <summary>
        /// IBGE municipality code; non-nullable, so 0 means unset.
        /// </summary>
        public int ntf_codigoibgemundest { get; set; }
        public string ntf_municipiodest { get; set; }
        public string ntf_ufdest { get; set; }
        public string ntf_cepdest { get; set; }
        /// <summary>
        /// Central bank country code; 0 means unset.
        /// </summary>
        public int ntf_bacenpaisdest { get; set; }
        public string ntf_paisdest { get; set; }
        public string ntf_telefonedest { get; set; }
        public string ntf_iedest { get; set; }
        public string ntf_inscsuframadest { get; set; }
        public string ntf_inscmunicipaldest { get; set; }
        public string ntf_emaildest { get; set; }

        // Modalidade do frete | CIF|FOB|Terceiros|Próprio por conta do remetente |Próprio por conta do destinatário|Sem frete
        public int ntf_modalidadefrete { get; set; }

        /// <summary>
        /// Lista de itens no objeto nota fiscal
        /// </summary>
        public List<NotaFiscalTransferenciaItensDTO> listaItemNotaFiscal { get; set; }

        /// <summary>
        /// The item list starts empty so items can be appended directly.
        /// </summary>
        public NotaFiscalTransferenciaDTO()
        {
            listaItemNotaFiscal = new List<NotaFiscalTransferenciaItensDTO>();
        }
    }
}
