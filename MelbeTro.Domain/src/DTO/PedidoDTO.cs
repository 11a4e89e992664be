/*
 * Full record for one ped_ entry that carries its items and payment entries together. The
 * constructor starts PedidoItem and PedidoFormaPgto as empty lists, so code can add lines without
 * a null check. Properties marked with the Dto attribute pass it a display text and an empty
 * second argument; the others carry no such label. Client, seller and carrier data are held as
 * flat pes_ fields beside their ids, not as nested objects.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class PedidoDTO
    {
        public long? ped_id { get; set; }
        public long? loc_id { get; set; }
        public long? cli_id { get; set; }
        public long? ven_id { get; set; }


        /// <summary>
        /// ped_numero is nullable here, while ListaPedidoDTO holds it as a plain long that reads 0
        /// when unset.
        /// </summary>
        [Dto("Numero Pedido", "")]
        public long? ped_numero { get; set; }
        public long? pes_idvendedor { get; set; }
        public string pes_nomevendedor { get; set; }

        [Dto("Data Emissão", "")]
        public DateTime? ped_datainclusao { get; set; }
        [Dto("Data Previsão Entrega", "")]
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        public string ped_observacao { get; set; }
        public string ped_responsavelpedido { get; set; }

        public long? pes_id { get; set; }
        public string pes_nomecliente { get; set; }
        public string pes_cep { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        [Dto("Cidade", "")]
        public string pes_cidade { get; set; }
        public string pes_uf { get; set; }
        [Dto("Bairro", "")]
        public string pes_bairro { get; set; }
        public string pes_nroestabelecimento { get; set; }
        [Dto("Endereco", "")]
        public string pes_endereco { get; set; }
        [Dto("Telefone", "")]
        public string pes_telefone { get; set; }

        public long? trn_id { get; set; }
        public long? pes_idtransportador { get; set; }
        public string pes_nometransportador { get; set; }

        public long? trv_id { get; set; }
        public string trv_placa { get; set; }
        public bool ped_ativo { get; set; }

        public long? loc_id_transferencia { get; set; }
        public string loc_descricao { get; set; }

        public long? ope_id { get; set; }
        public long? ped_precoutilizado { get; set; }
        /// <summary>
        /// ped_modalidadefrete is a plain int, so an unset value reads as 0, not null.
        /// </summary>
        public int ped_modalidadefrete { get; set; }

        public List<PedidoItemDTO> PedidoItem { get; set; }
        public List<PedidoFormaPgtoDTO> PedidoFormaPgto { get; set; }

        public PedidoDTO()
        {
            this.PedidoItem = new List<PedidoItemDTO>();
            this.PedidoFormaPgto = new List<PedidoFormaPgtoDTO>();
        }
    }
}
