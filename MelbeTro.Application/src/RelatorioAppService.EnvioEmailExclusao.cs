/*
 * Sends a report by e-mail and deletes stored reports. E-mail goes through the e-mail service
 * under the report-sending purpose at high priority. Deletion applies the same default-report and
 * ownership rules used when editing.
 */
using System;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using MelbeTro.Domain.Entities;
using System.Linq.Expressions;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Enuns;
using System.Web;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System.Net.Mail;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace MelbeTro.Application
{
public partial class RelatorioAppService : IRelatorioAppService
{
	public Boolean EnviarRelatorioPorEmail(dynamic dadosRelatorioEnvio)
	{
		EnviaEmailAppService enviaEmail = new EnviaEmailAppService();
		// loc_id is read by key through the entry's Value member and unboxed to Int64. The whole
		// payload is then handed to the e-mail service unchanged.
		var loc_id = (Int64)(dadosRelatorioEnvio["loc_id"].Value);

		return enviaEmail.EnviaEmail(
			loc_id,
			FinalidadeEnvioEmail.RelatorioSimplesExcelCSVouPDF,
			dadosRelatorioEnvio,
			MailPriority.High
		);
	}

	/// <summary>
	/// Returns the report that was deleted, or null when the id matches nothing, in which case
	/// nothing is deleted.
	/// </summary>
	public Relatorio Excluir(dynamic dadosRelatorio)
	{
		var repository = new MongoDbRepository<Relatorio>();
		var relatorio = repository.RetornarPorId((Guid)dadosRelatorio.id);

		if (relatorio != null)
		{
			// Reports with both ids zero are system defaults and are never deleted. A null id
			// counts as no restriction for its check.
			if ((relatorio.emp_id != null && relatorio.emp_id == 0) && (relatorio.loc_id != null && relatorio.loc_id == 0))
			{
				throw new Exception("Você não pode excluir um relatório padrão do sistema.");
			}

			if (relatorio.emp_id != null && relatorio.emp_id > 0)
			{
				if (relatorio.emp_id != (int)dadosRelatorio.emp_id)
				{
					throw new Exception("Você não tem permissão para excluir este relatório.");
				}
			}

			if (relatorio.loc_id != null && relatorio.loc_id > 0)
			{
				if (relatorio.loc_id != (long)dadosRelatorio.loc_id)
				{
					throw new Exception("Você não tem permissão para excluir este relatório.");
				}
			}

			repository.Excluir(relatorio);
		}
		return relatorio;
	}
}
}
