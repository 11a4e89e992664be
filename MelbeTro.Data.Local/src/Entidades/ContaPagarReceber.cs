/*
 * Maps a payable or receivable entry to the SQLite table ContaPagarReceber, recording its value,
 * number of instalments, periodicity, first payment date and links to customer, note, accounts and
 * location. Links appear in two forms. ClienteId and NotaFiscalId are int?, the types of
 * Cliente.Id and NotaFiscal.Id, while pes_id and ntf_id are long? values.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ContaPagarReceber")]
    public class ContaPagarReceber
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        public int? NotaFiscalId { get; set; }
        public long? cpr_contaestornadarelacionada { get; set; }
        public DateTime cpr_datainclusao { get; set; }
        public string cpr_descricao { get; set; }
        /// <summary>
        /// The long constructor does not set this, so new entries start with false.
        /// </summary>
        public bool cpr_estornado { get; set; }
        /// <summary>
        /// Indexed lookup key, separate from the auto-increment Id. The long constructor never sets
        /// it, so it stays null until assigned.
        /// </summary>
        [Indexed]
        public long? cpr_id { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public decimal cpr_valorpagarreceber { get; set; }
        public long? ntf_id { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public long? PessoaAutorizadaId { get; set; }
        public DateTime? cpr_dataprimeiropagamento { get; set; }
        public int? cpr_intervalodias { get; set; }
        public string cpr_observacao { get; set; }
        public int cpr_pagarreceber { get; set; }
        public int? cpr_periodicidade { get; set; }
        public long? ctc_id { get; set; }
        public long? ctg_id { get; set; }
        /// <summary>
        /// Unlike the other id columns here, this one is a non-nullable long, so it reads as 0
        /// rather than null when left unset.
        /// </summary>
        public long loc_id { get; set; }
        public long? nfp_id { get; set; }

        public ContaPagarReceber()
        {
        }

        /// <summary>
        /// loc_id is the only required long. NotaFiscalId and PessoaAutorizadaId are optional and
        /// default to null when omitted. Neighbouring parameters share types (ctg_id, ctc_id and
        /// ntf_id are all long?), so a swapped positional argument compiles silently.
        /// </summary>
        public ContaPagarReceber(long loc_id, long? ctg_id, long? ctc_id, long? ntf_id, string cpr_numerodocumento, int cpr_numeroparcelas, int cpr_pagarreceber, string cpr_observacao, long? pes_id, int? cpr_periodicidade, int? cpr_intervalodias, DateTime? cpr_dataprimeiropagamento, string cpr_descricao, DateTime cpr_datainclusao, long? cpr_contaestornadarelacionada, long? nfp_id, decimal cpr_valorpagarreceber, int? ClienteId, string pes_nome, int? NotaFiscalId = null, long? PessoaAutorizadaId = null)
        {
            this.loc_id = loc_id;
            this.ctg_id = ctg_id;
            this.ctc_id = ctc_id;
            this.ntf_id = ntf_id;
            this.cpr_numerodocumento = cpr_numerodocumento;
            this.cpr_numeroparcelas = cpr_numeroparcelas;
            this.cpr_pagarreceber = cpr_pagarreceber;
            this.cpr_observacao = cpr_observacao;
            this.pes_id = pes_id;
            this.cpr_periodicidade = cpr_periodicidade;
            this.cpr_intervalodias = cpr_intervalodias;
            this.cpr_dataprimeiropagamento = cpr_dataprimeiropagamento;
            this.cpr_descricao = cpr_descricao;
            this.cpr_datainclusao = cpr_datainclusao;
            this.cpr_contaestornadarelacionada = cpr_contaestornadarelacionada;
            this.nfp_id = nfp_id;
            this.cpr_valorpagarreceber = cpr_valorpagarreceber;
            this.ClienteId = ClienteId;
            this.pes_nome = pes_nome;
            this.NotaFiscalId = NotaFiscalId;
            this.PessoaAutorizadaId = PessoaAutorizadaId;
        }
    }
}
