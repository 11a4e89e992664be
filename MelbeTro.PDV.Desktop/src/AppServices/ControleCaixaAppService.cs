using System;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json;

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

            EnviarAoErp("ControleCaixa/RealizarAbertura", controleCaixa, valorAbertura, null);
            return (long)controleCaixa.Id;
        }

        public bool FecharCaixa()
        {
            var controleCaixa = RetornaDadosCaixaAberto();
            if (controleCaixa == null)
                return false;

            controleCaixa.ctx_datahorafechamento = DateTime.Now;
            _repositorioControleCaixa.Editar(controleCaixa);
            EnviarAoErp("ControleCaixa/RealizarFechamento", controleCaixa, 0, new MovimentoCaixaAppService().SaldoCaixa(controleCaixa.Id));
            return true;
        }

        /// <summary>
        /// Abertura e fechamento sobem ao ERP pela fila de envio, como os outros movimentos do PDV; a resposta da
        /// abertura traz o ctx_id do ERP, que o fechamento leva.
        /// </summary>
        private void EnviarAoErp(string url, ControleCaixa controleCaixa, decimal valorAbertura, decimal? valorFechamento)
        {
            var dados = new ControleCaixaDTO
            {
                ctx_id = controleCaixa.ctx_id, pdv_id = controleCaixa.pdv_id, usu_id = controleCaixa.usu_id,
                ctx_datahoraabertura = controleCaixa.ctx_datahoraabertura, ctx_valorabertura = valorAbertura,
                ctx_datahorafechamento = controleCaixa.ctx_datahorafechamento, ctx_valorfechamento = valorFechamento
            };
            var syncDadosAppService = new SincronizaDadosAppService();
            var sincronizacaoDados = new SincronizacaoDadosPendentes(url, "POST", JsonConvert.SerializeObject(dados), nameof(ControleCaixa), (long)controleCaixa.Id, "ctx_id");
            syncDadosAppService.Incluir(sincronizacaoDados);
            syncDadosAppService.Enviar(sincronizacaoDados.Id);
        }
    }
}
