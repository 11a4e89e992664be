/*
 * Holds one order row for reports, flattening together the order fields (ped_), the client
 * person's address and phone (pes_), the order type description (stp_), and the carrier and
 * vehicle (trn_, trv_), with Display attributes giving the captions.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO.Reports
{
    public class PedidoRptDTO
    {
        /// <summary>
        /// This and the other id properties without a Display attribute hold keys and get no
        /// caption.
        /// </summary>
        public long ped_id { get; set; }

        public long loc_id { get; set; }

        public long cli_id { get; set; }

        public long ven_id { get; set; }

        [Display(Name = "Vendedor")]
        public string nome_Vendedor { get; set; }

        [Display(Name = "Data Inclusão")]
        public DateTime ped_datainclusao { get; set; }

        [Display(Name = "Data Entrega")]
        public DateTime ped_dataprevisaoentrega { get; set; }

        [Display(Name = "Data Validade")]
        public DateTime ped_datavalidade { get; set; }

        [Display(Name = "Observação")]
        public string ped_observacao { get; set; }

        [Display(Name = "Responsável")]
        public string ped_responsavelpedido { get; set; }

        [Display(Name = "CEP")]
        public string pes_cep { get; set; }

        [Display(Name = "Cidade")]
        public string pes_cidade { get; set; }

        [Display(Name = "UF")]
        public string pes_uf { get; set; }

        [Display(Name = "Bairro")]
        public string pes_bairro { get; set; }

        [Display(Name = "Nº")]
        public string pes_nroestabelecimento { get; set; }

        [Display(Name = "Endereço")]
        public string pes_endereco { get; set; }

        [Display(Name = "Telefone")]
        public string pes_telefone { get; set; }

        public long stp_id { get; set; }

        [Display(Name = "Tipo")]
        public string stp_descricao { get; set; }

        /// <summary>
        /// Nullable, so an order row can have no carrier; trv_id below is nullable in the same way
        /// for the vehicle.
        /// </summary>
        public long? trn_id { get; set; }

        [Display(Name = "Transportador")]
        public string nome_Transportador { get; set; }

        public long? trv_id { get; set; }

        [Display(Name = "Veículo")]
        public string trv_placa { get; set; }

        [Display(Name = "Ativo")]
        public bool ped_ativo { get; set; }

        /// <summary>
        /// Uses the same caption "Nº" as pes_nroestabelecimento, so two columns can show the same
        /// heading.
        /// </summary>
        [Display(Name = "Nº")]
        public long ped_numero { get; set; }

        /// <summary>
        /// Leaves every property at its default: ids at zero, strings null, dates at
        /// DateTime.MinValue.
        /// </summary>
        public PedidoRptDTO()
        {
            
        }
    }
}
