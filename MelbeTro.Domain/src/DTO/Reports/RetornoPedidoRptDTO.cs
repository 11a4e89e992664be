/*
 * Describes order headers for reporting: the seller, the customer and location codes, dates,
 * delivery address, phone, status, carrier and vehicle, and an active flag. Its constructor builds
 * squemaRetorno with an entry for every one of the 26 data properties, in declaration order.
 * Inclusion date and time are strings declared "string", while the delivery-forecast and validity
 * dates are DateTime declared "date". No column-style companion class is declared in this file.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// Every data property has a matching schema entry, so adding a property needs a matching entry
    /// to keep the count at 27 after the change.
    /// </summary>
    public class RetornoPedidoRptDTO
    {
        public Int64 codigo_Pedido { get; set; }
        public Int64 codigo_Local { get; set; }
        public Int64 codigo_Cliente { get; set; }
        public Int64 codigo_Vendedor { get; set; }
        public string nome_Vendedor { get; set; }
        /// <summary>
        /// Inclusion date and time are kept as separate strings, so their format is whatever text
        /// is assigned.
        /// </summary>
        public String data_Inclusao { get; set; }
        public String hora_Inclusao { get; set; }
        /// <summary>
        /// These two are non-nullable DateTime, so an absent date shows up as DateTime's default,
        /// not null.
        /// </summary>
        public DateTime data_Previsao_Entrega { get; set; }
        public DateTime data_Validade { get; set; }
        public string observacao { get; set; }
        public string responsavel_Pedido { get; set; }
        public string numero_Cep { get; set; }
        public string nome_Cidade { get; set; }
        public string sigla_Estado { get; set; }
        public string descricao_Bairro { get; set; }
        public string numero_Estabelecimento { get; set; }
        public string descricao_Endereco { get; set; }
        public string numero_Telefone { get; set; }
        public Int64 codigo_Status_Pedido { get; set; }
        public string descricao_Status_Pedido { get; set; }
        /// <summary>
        /// Carrier and vehicle codes are nullable, so an order may have no carrier.
        /// </summary>
        public Int64? codigo_Transportador { get; set; }
        public string nome_Transportador { get; set; }
        public Int64? codigo_Transportador_Veiculo { get; set; }
        public string placa_Veiculo_Transportador { get; set; }
        /// <summary>
        /// The active flag is a string.
        /// </summary>
        public string pedido_Ativo { get; set; }
        /// <summary>
        /// numero_Pedido is a separate Int64 from codigo_Pedido, and its schema entry comes last.
        /// </summary>
        public Int64 numero_Pedido { get; set; }

        /// <summary>
        /// Filled by the constructor; the public setter lets a caller replace the list.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }

        public RetornoPedidoRptDTO()
        {
            // Entries are appended one by one; a fresh SchemaDTO each time keeps the entries from
            // sharing one object.
            squemaRetorno = new List<SchemaDTO>();

            var col = new SchemaDTO();
            col.name = "codigo_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Local";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Cliente";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Vendedor";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Vendedor";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // Declared "string" because data_Inclusao is a string property, not a DateTime.
            col.name = "data_Inclusao";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "hora_Inclusao";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The two DateTime properties are the only "date" columns in this schema.
            col.name = "data_Previsao_Entrega";
            col.type = "date";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "data_Validade";
            col.type = "date";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "observacao";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "responsavel_Pedido";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Cep";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Cidade";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "sigla_Estado";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Bairro";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Estabelecimento";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Endereco";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Telefone";
            col.type = "string";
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
            // Nullable carrier codes are declared "number"; null values carry no marker in the
            // schema.
            col.name = "codigo_Transportador";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "nome_Transportador";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "codigo_Transportador_Veiculo";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "placa_Veiculo_Transportador";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The active flag is a string column.
            col.name = "pedido_Ativo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // Last entry, matching the last data property.
            col.name = "numero_Pedido";
            col.type = "number";
            squemaRetorno.Add(col);
        }
    }
}
