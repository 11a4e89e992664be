using Grapevine.Server;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Forms;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class PedidoAppService
    {
        private RepositorioBase<Pedido> _repositorioPedido = new RepositorioBase<Pedido>(new BancoDados());
        private RepositorioBase<PedidoItem> _repositorioPedidoItem = new RepositorioBase<PedidoItem>(new BancoDados());
        private RepositorioBase<PedidoFormaPgto> _repositorioFormaPgto = new RepositorioBase<PedidoFormaPgto>(new BancoDados());
        private RepositorioBase<ListaPedidoPdvDTO> _repositorioPedidoDto = new RepositorioBase<ListaPedidoPdvDTO>(new BancoDados());

        private RepositorioBase<Pdv> _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());
        private RepositorioBase<StatusPedido> _repositorioStatusPedido = new RepositorioBase<StatusPedido>(new BancoDados());

        /// <summary>
        /// The query runs through the repository's connection and UpdateAll through the one opened
        /// here; inside a transaction already open on this thread (a sync) both join it.
        /// </summary>
        public void AtualizarIdCliente()
        {
            using (var sqLiteAtt = new BancoDados())
            {
                sqLiteAtt.BeginTransaction();

                // The inner join keeps only orders whose cli_id matches a stored customer; orders
                // without a match are neither read nor updated. Cliente.Id is returned as
                // ClienteId, so each row carries the local customer key.
                var identificao = _repositorioPedido.ComandoSql(@"select Pedido.ped_id,Pedido.loc_id,Pedido.ped_numero,Pedido.cli_id,Cliente.Id as ClienteId, Pedido.ven_id,Pedido.ped_datainclusao,Pedido.ped_dataprevisaoentrega,Pedido.ped_datavalidade,Pedido.ped_observacao,
                                                                            Pedido.ped_responsavelpedido,Pedido.pes_cep,Pedido.pes_cidade,Pedido.pes_uf,Pedido.pes_bairro,Pedido.pes_nroestabelecimento,Pedido.pes_endereco,Pedido.pes_telefone,Pedido.stp_id,Pedido.ped_ativo,Pedido.Id from Pedido
                                                                            inner join Cliente on (Cliente.cli_id = Pedido.cli_id)");

                // UpdateAll writes every joined row, copying back each selected column, not just
                // the customer link.
                sqLiteAtt.UpdateAll(identificao);

                // Without this commit, disposing the connection leaves none of the updates stored.
                sqLiteAtt.Commit();

                sqLiteAtt.Close();
            }
        }

        /// <summary>
        /// Liga os itens e pagamentos baixados do ERP ao seu pedido pelo ped_id. Os feitos neste PDV (ped_id 0) guardam o seu
        /// PedidoId até o pedido ter os do ERP, que ficam no lugar deles. Numa sincronização, entra na transação dela.
        /// </summary>
        public void AtualizarIdPedido()
        {
            using (var banco = new BancoDados())
            {
                foreach (var tabela in new[] { "PedidoItem", "PedidoFormaPgto" })
                {
                    banco.ExecutaComando("UPDATE " + tabela + " SET PedidoId = (SELECT Pedido.Id FROM Pedido WHERE Pedido.ped_id = " + tabela + ".ped_id) WHERE ped_id <> 0");
                    banco.ExecutaComando("DELETE FROM " + tabela + " WHERE ped_id = 0 AND PedidoId IN (SELECT PedidoId FROM " + tabela + " WHERE ped_id <> 0)");
                }
            }
        }
    }
}
