/*
 * Carries an order's status-history entries for reporting: PedidoHistoricoRptDTO uses column-style
 * names, and RetornoPedidoHistoricoRptDTO uses readable names and builds, in its constructor, a
 * five-entry schema that names each of its data properties with a type string.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    public class PedidoHistoricoRptDTO
    {
        public Int64 ped_id { get; set; }
        public Int64 stp_id { get; set; }
        public string stp_descricao { get; set; }
        /// <summary>
        /// usu_id has no matching property or schema entry in RetornoPedidoHistoricoRptDTO.
        /// </summary>
        public Int64 usu_id { get; set; }
        public DateTime peh_datahora { get; set; }
        public string peh_observacao { get; set; }
    }

    public class RetornoPedidoHistoricoRptDTO
    {
        public Int64 codigo_Pedido { get; set; }
        public Int64 codigo_Status_Pedido { get; set; }
        public string descricao_Status_Pedido { get; set; }
        public DateTime data_Hora_Historico { get; set; }
        public string observacao_Historico { get; set; }

        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoPedidoHistoricoRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            var col = new SchemaDTO();
            col.name = "codigo_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Status_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Status_Pedido";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "data_Hora_Historico";
            // The schema holds only a name and a type string, so "date" says nothing about format
            // or time zone of the DateTime value.
            col.type = "date";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "observacao_Historico";
            col.type = "string";
            squemaRetorno.Add(col);
        }
    }
}
