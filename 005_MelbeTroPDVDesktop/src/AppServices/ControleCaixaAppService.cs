using System;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Abertura e fechamento do caixa deste PDV. O caixa aberto é o ControleCaixa do PDV sem data de
    /// fechamento; os movimentos (MovimentoCaixa.ctx_id) apontam para o seu Id.
    /// </summary>
    public class ControleCaixaAppService
    {
        private readonly RepositorioBase<ControleCaixa> _repositorioControleCaixa = new RepositorioBase<ControleCaixa>(new BancoDados());

        /// <summary>
        /// Id do caixa aberto deste PDV, ou 0 quando não há caixa aberto.
        /// </summary>
        public long ListaControleCaixaAberto()
        {
            var controleCaixa = RetornaDadosCaixaAberto();
            return controleCaixa?.Id ?? 0;
        }

        public ControleCaixa RetornaDadosCaixaAberto()
        {
            var pdv = new PdvAppService().RetornaDadosPdv();
            return _repositorioControleCaixa
                .Consultar(c => c.pdv_id == pdv.pdv_id && c.ctx_datahorafechamento == null)
                .OrderByDescending(c => c.ctx_datahoraabertura)
                .FirstOrDefault();
        }

        public ControleCaixa RetornaControleCaixa(long idControleCaixa)
        {
            return _repositorioControleCaixa.BuscarPorId(idControleCaixa);
        }

        /// <summary>
        /// Abre o caixa com o valor inicial em dinheiro (movimento de abertura). Devolve o Id do caixa.
        /// </summary>
        public long AbrirCaixa(decimal valorAbertura)
        {
            var idAberto = ListaControleCaixaAberto();
            if (idAberto != 0)
                return idAberto;

            var pdv = new PdvAppService().RetornaDadosPdv();
            var controleCaixa = _repositorioControleCaixa.Incluir(new ControleCaixa
            {
                pdv_id = pdv.pdv_id,
                usu_id = Program.DadosLogin.codigo,
                ctx_datahoraabertura = DateTime.Now
            });

            new RepositorioBase<MovimentoCaixa>(new BancoDados()).Incluir(new MovimentoCaixa(
                Program.DadosLogin.codigo,
                (long)controleCaixa.Id,
                TipoMovimentoCaixa.Entrada,
                OperacaoMovimentoCaixa.AberturaCaixa,
                valorAbertura,
                null, null, DateTime.Now, null, null, null, null));

            return (long)controleCaixa.Id;
        }

        public bool FecharCaixa()
        {
            var controleCaixa = RetornaDadosCaixaAberto();
            if (controleCaixa == null)
                return false;

            controleCaixa.ctx_datahorafechamento = DateTime.Now;
            _repositorioControleCaixa.Editar(controleCaixa);
            return true;
        }
    }
}
