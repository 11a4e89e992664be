/*
 * Carries a TEF transaction result as plain properties. These can be filled field by field through
 * the long constructor, or copied from an ACBrFramework.TEFD Resp. In both cases a separate
 * RetornoCRT flag is passed in by the caller. The parameterless constructor leaves every property
 * at its default.
 */
using ACBrFramework.TEFD;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoTransacaoTefDTO
    {
        /// <summary>
        /// Supplied by the caller in both filling constructors and never read from Resp, so it can
        /// differ from TransacaoAprovada.
        /// </summary>
        public bool RetornoCRT { get; set; }
        public bool TransacaoAprovada { get; set; }
        public decimal ValorTotal { get; set; }
        public string CodigoAutorizacaoTransacao { get; set; }
        public bool Credito { get; set; }
        public bool Debito { get; set; }
        public string Instituicao { get; set; }
        public string ModalidadeExtenso { get; set; }
        public string ModalidadePagto { get; set; }
        public string NSU { get; set; }
        /// <summary>
        /// Both are ints; the Resp constructor copies them directly without checking them against
        /// each other.
        /// </summary>
        public int ParceladoPor { get; set; }
        public int QtdParcelas { get; set; }
        public string Rede { get; set; }
        public string Finalizacao { get; set; }

        /// <summary>
        /// Leaves flags false, amounts and counts at 0, and strings null.
        /// </summary>
        public RetornoTransacaoTefDTO() { }

        /// <summary>
        /// Assigns each argument to the matching property; codAutorizacaoTransacao feeds
        /// CodigoAutorizacaoTransacao, modalidadePagamento feeds ModalidadePagto, and
        /// quantidadeParcelas feeds QtdParcelas.
        /// </summary>
        public RetornoTransacaoTefDTO(bool retornoCRT, bool transacaoAprovada, decimal valorTotal, string codAutorizacaoTransacao, bool credito, bool debito, string instituicao, string modalidadeExtenso, string modalidadePagamento, string nsu, int parceladoPor, int quantidadeParcelas, string rede, string finalizacao)
        {
            this.RetornoCRT = retornoCRT;
            this.TransacaoAprovada = transacaoAprovada;
            this.ValorTotal = valorTotal;
            this.CodigoAutorizacaoTransacao = codAutorizacaoTransacao;
            this.Credito = credito;
            this.Debito = debito;
            this.Instituicao = instituicao;
            this.ModalidadeExtenso = modalidadeExtenso;
            this.ModalidadePagto = modalidadePagamento;
            this.NSU = nsu;
            this.ParceladoPor = parceladoPor;
            this.QtdParcelas = quantidadeParcelas;
            this.Rede = rede;
            this.Finalizacao = finalizacao;

        }
		
		/// <summary>
		/// Copies thirteen fields from respostaTef under the same property names; only RetornoCRT
		/// comes from the first argument.
		/// </summary>
		public RetornoTransacaoTefDTO(bool retornoCRT, Resp respostaTef)
        {
            this.RetornoCRT = retornoCRT;
            this.TransacaoAprovada = respostaTef.TransacaoAprovada;
            this.ValorTotal = respostaTef.ValorTotal;
            this.CodigoAutorizacaoTransacao = respostaTef.CodigoAutorizacaoTransacao;
            this.Credito = respostaTef.Credito;
            this.Debito = respostaTef.Debito;
            this.Instituicao = respostaTef.Instituicao;
            this.ModalidadeExtenso = respostaTef.ModalidadeExtenso;
            this.ModalidadePagto = respostaTef.ModalidadePagto;
            this.NSU = respostaTef.NSU;
            this.ParceladoPor = respostaTef.ParceladoPor;
            this.QtdParcelas = respostaTef.QtdParcelas;
            this.Rede = respostaTef.Rede;
            this.Finalizacao = respostaTef.Finalizacao;
        }
    }
}
