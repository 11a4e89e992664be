/*
 * Plain property bag for a contract record based on MongoEntityBase. It holds plan and
 * subscription ids, a CNPJ, a billing email, date, number, amount, amendments, items, the contract
 * file bytes and payment data. There is no constructor logic and no checks, so any property can be
 * empty or null.
 */
using MelbeTro.Domain.DTO.Contrato;
using MelbeTro.Domain.DTO.Pagamento;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class ContratoMelbeTro : MongoEntityBase
	{
		public long LocalPlanoId { get; set; }
		public string AssinaturaId { get; set; }
		public string CNPJ { get; set; }
        public string emailEnvioCobranca { get; set; }
        public DateTime DataContrato { get; set; }
        public string Descricao { get; set; }
        public int NumeroContrato { get; set; }
        public List<AditivoContratual> AditivosContratuais { get; set; }
        public List<ItensContrato> Itens { get; set; }
        public decimal ValorContrato { get; set; }
        public byte[] ArquivoContrato { get; set; }
        public List<DadosPagamento> Pagamento { get; set; }
    }
}
