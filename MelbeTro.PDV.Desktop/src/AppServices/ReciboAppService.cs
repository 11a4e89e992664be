/*
 * Reads, creates and updates receipts. Incluir and Editar both call GerarNumeroRecibo when no
 * number is supplied. That method advances the PDV's last-receipt counter and saves the PDV
 * record. Because the number is produced while the receipt object is being built, the counter is
 * saved before the receipt is.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ReciboAppService
    {
        private RepositorioBase<Recibo> _repositorioRecibo = new RepositorioBase<Recibo>(new BancoDados());

        public Recibo BuscaPagamento(int Id)
        {
            return _repositorioRecibo.BuscarPorId(Id);
        }

        public Recibo Incluir(ReciboManutencaoDTO dados)
        {
            // Location, user and timestamp come from the running program, not from dados. A null
            // status becomes 1 and an empty description becomes "FATURA".
            Recibo recibo = new Recibo()
            {
                loc_id = Program.CodigoLocal,
                usu_id = Program.DadosLogin.codigo,
                rec_datahora = DateTime.Now,
                rec_statusdoceletronico = dados.rec_statusdoceletronico ?? 1,
                ser_id = dados.ser_id,
                pdv_id = dados.pdv_id,
                rec_numero = !string.IsNullOrEmpty(dados.rec_numero) ? dados.rec_numero : GerarNumeroRecibo(),
                rec_decricaofinanceiro = !string.IsNullOrEmpty(dados.rec_decricaofinanceiro) ? dados.rec_decricaofinanceiro : "FATURA"
            };

            _repositorioRecibo.Incluir(recibo);

            return recibo;
        }

        public Recibo Editar(Recibo dados)
        {
            // dados.Id must be set, because .Value on a null Id throws InvalidOperationException.
            Recibo pagamento = BuscaPagamento(dados.Id.Value);

            // A null status becomes 0 here, unlike the 1 that Incluir uses.
            pagamento.rec_statusdoceletronico = dados.rec_statusdoceletronico.HasValue ? dados.rec_statusdoceletronico.Value : 0;
            pagamento.ser_id = dados.ser_id;
            // Editing a receipt whose number is empty also takes a new number and advances the PDV
            // counter.
            pagamento.rec_numero = !string.IsNullOrEmpty(dados.rec_numero) ? dados.rec_numero : GerarNumeroRecibo();
            pagamento.rec_decricaofinanceiro = !string.IsNullOrEmpty(dados.rec_decricaofinanceiro) ? dados.rec_decricaofinanceiro : "FATURA";
            pagamento.ControleDocEletronicoId = dados.ControleDocEletronicoId;

            _repositorioRecibo.Editar(pagamento);
            return pagamento;
        }

        private string GerarNumeroRecibo()
        {
            var _pdvService = new PdvAppService();

            var _pdv = _pdvService.RetornaDadosPdv();
            // A last number of 41 gives 42; a PDV with no last number gives 1.
            long numeroRecibo = _pdv.pdv_nroultimorecibo.HasValue ? _pdv.pdv_nroultimorecibo.Value + 1 : 1;

            var repositorioPdv = new RepositorioBase<Data.Local.Entidades.Pdv>(new BancoDados());
            _pdv.pdv_nroultimorecibo = numeroRecibo;
            repositorioPdv.Editar(_pdv);

            return numeroRecibo.ToString();
        }
    }
}
