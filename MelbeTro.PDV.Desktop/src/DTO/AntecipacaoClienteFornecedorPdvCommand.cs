/*
 * Gathers in one command what the PDV records for a customer or supplier advance: the advance's
 * own fields, payment method and condition ids, and the local entities that go with it, such as
 * installments, payment integration, receipt, electronic-document control, cheques, card receipts
 * and the note payment row. It has no constructor, so every list starts null and callers must
 * create it before adding.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AntecipacaoClienteFornecedorPdvCommand
    {
        public decimal acf_valor { get; set; }
        public string acf_nomepresenteado { get; set; }
        public string acf_codigovalepresente { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public DateTime? acf_datavalidade { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long? pes_id { get; set; }
        public string acf_observacao { get; set; }
        public long? ctc_id { get; set; }
        public long? ctg_id { get; set; }
        public int? idCliente { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// Direction is a plain int here, while AntecipacaoClienteFornecedorDTO uses the
        /// EntradaSaida enum, so a conversion is needed when mapping between them.
        /// </summary>
        public int acf_entradasaida { get; set; }
        public int idContaPagarReceber { get; set; }
        public List<Parcela> parcelas { get; set; }
        public IntegraPagto integrapgto { get; set; }
        public Recibo recibo { get; set; }
        public ControleDocumentoEletronico controleDocumentoEletronico { get; set; }
        public List<ChequesPdvDTO> cheques { get; set; }
        public List<RecebimentoCartao> recebimentoCartao { get; set; }
        public NotaFiscalFormaPgto notaFiscalFormaPgto { get; set; }
    }
}
