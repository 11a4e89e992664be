/*
 * Records a history entry for an order by building a PedidoHistorico from a dynamic object's
 * fields, inserting it through a repository on a new context and committing at once.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System;


namespace MelbeTro.Application
{
	public class PedidoHistoricoAppService : IPedidoHistoricoAppService
	{
		public PedidoHistorico Incluir(dynamic pedidoHistorico)
		{
			IPedidoHistoricoRepository pedidoHistoricoRepository = new PedidoHistoricoRepository(new MelbeTroContext());

			// DateTime.Today stores only the current local date, with a zero time part, rather
			// than the moment of insertion.
			PedidoHistorico pedidoHistoricoNovo = new PedidoHistorico(
				(long)pedidoHistorico.stp_id,
				(long)pedidoHistorico.ped_id,
				(long)pedidoHistorico.usu_id,
				DateTime.Today,
				(string)pedidoHistorico.peh_observacao);

			pedidoHistoricoRepository.Inserir(pedidoHistoricoNovo);
			pedidoHistoricoRepository.Commit();

			return pedidoHistoricoNovo;
		}
	}
}
