/*
 * Represents a sales quote. It holds the local, customer and seller it belongs to, inclusion and
 * validity dates, a number, a responsible person, a note, and optional freight, discount and other
 * amounts. The constructor calls each Set method in turn. The three ids, the number and the
 * responsible name go through Guard, while the dates, note and amounts are stored unchecked.
 * Payment options and line items live in the OrcamentosFormasPagamentos and OrcamentosItens
 * collections. No method here assigns orc_nomecliente, orc_numerotelefone or orc_status.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Orcamento : EntidadeSincro
    {
        [DataMember]
        public long orc_id { get; set; }

        [DataMember]
        public long loc_id { get; private set; }

        /// <summary>
        /// The column is nullable, but SetCli_Id takes a non-nullable long and runs the id guard.
        /// Through it the column can only receive a checked value, never null; only the protected
        /// constructor leaves it null.
        /// </summary>
        [DataMember]
        public long? cli_id { get; private set; }

        [DataMember]
        public long ven_id { get; private set; }

        [DataMember]
        public DateTime orc_datainclusao { get; private set; }

        [DataMember]
        public DateTime orc_datavalidade { get; private set; }

        [DataMember]
        public string orc_observacao { get; private set; }

        [DataMember]
        public string orc_responsavelorcamento { get; private set; }

        [DataMember]
        public string orc_numero { get; private set; }

        [DataMember]
        public decimal? orc_valorfrete { get; private set; }

        [DataMember]
        public decimal? orc_valordesconto { get; private set; }

        [DataMember]
        public decimal? orc_valoroutros { get; private set; }

        [DataMember]
        public string orc_nomecliente { get; private set; }

        [DataMember]
        public string orc_numerotelefone { get; private set; }

        [DataMember]
        public int? orc_status { get; private set; }

        public virtual Local Local { get; set; }
        public virtual Cliente Cliente { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual ICollection<OrcamentoFormaPagamento> OrcamentosFormasPagamentos { get; set; }
        public virtual ICollection<OrcamentoItem> OrcamentosItens { get; set; }

        /// <summary>
        /// Calls no Set method, so ids, number and responsible name are left unchecked at their
        /// defaults.
        /// </summary>
        protected Orcamento() { }

        public Orcamento(long localId, long clienteId, long vendedorId, DateTime dataInclusao, DateTime dataValidade,
             string observacao, string responsavelOrcamento,
            string numeroOrcamento, decimal? valorFrete, decimal? valorDesconto, decimal? valorOutros)
        {
            SetLoc_Id(localId);
            SetCli_Id(clienteId);
            SetVen_Id(vendedorId);
            SetOrc_DataInclusao(dataInclusao);
            SetOrc_DataValidade(dataValidade);
            SetOrc_Observacao(observacao);
            SetOrc_ResponsavelOrcamento(responsavelOrcamento);
            SetOrc_Numero(numeroOrcamento);
            SetOrc_ValorFrete(valorFrete);
            SetOrc_ValorDesconto(valorDesconto);
            SetOrc_ValorOutros(valorOutros);
        }

        public void SetOrc_Numero(string numeroOrcamento)
        {
            Guard.ParaNullOuEmBranco(numeroOrcamento, "O número do orçamento deve ser informado!");
            orc_numero = numeroOrcamento;
        }

        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O local informado é inválido!");
            loc_id = localId;
        }

        public void SetCli_Id(long clienteId)
        {
            Guard.ParaIdValido(clienteId, "O cliente informado é inválido!");
            cli_id = clienteId;
        }

        public void SetVen_Id(long vendedorId)
        {
            Guard.ParaIdValido(vendedorId, "O vendedor informado é inválido!");
            ven_id = vendedorId;
        }

        public void SetOrc_DataInclusao(DateTime dataInclusao)
        {
            orc_datainclusao = dataInclusao;
        }

        public void SetOrc_DataValidade(DateTime dataVencimento)
        {
            // No check relates the validity date to the inclusion date; any pair of dates is
            // accepted.
            orc_datavalidade = dataVencimento;
        }

        public void SetOrc_Observacao(string observacao)
        {
            // The note may be null or empty, since it has no guard.
            orc_observacao = observacao;
        }

        public void SetOrc_ResponsavelOrcamento(string responsavelOrcamento)
        {
            // Uses the default-message variant of the null-or-blank guard, passing a field label
            // instead of a full sentence as the other checks do.
            Guard.ParaNullOuEmBrancoMensagemPadrao(responsavelOrcamento, "Responsavel Orçamento");
            orc_responsavelorcamento = responsavelOrcamento;
        }

        public void SetOrc_ValorFrete(decimal? valorFrete)
        {
            // The freight, discount and other amounts accept null and any sign; none of them is
            // guarded.
            orc_valorfrete = valorFrete;
        }

        public void SetOrc_ValorDesconto(decimal? valorDesconto)
        {
            orc_valordesconto = valorDesconto;
        }

        public void SetOrc_ValorOutros(decimal? valorOutros)
        {
            orc_valoroutros = valorOutros;
        }
    }
}
