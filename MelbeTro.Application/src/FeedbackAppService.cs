/*
 * Creates and lists user feedback records, each call building a new repository over a fresh
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class FeedbackAppService : IFeedbackAppService
    {
        public Feedback Incluir(int codigoEmpresa, long codigoUsuario, dynamic dados)
        {
            FeedbackRepository feedbackRepositorio = new FeedbackRepository(new MelbeTroContext());

            string nomeComponente = (string)dados.nomeComponente;
            // Members of dados are resolved at runtime; a missing or wrongly typed member fails
            // here, and feedback is cast straight to StatusFeedback.
            Feedback feedback = new Feedback(codigoEmpresa, codigoUsuario, (string)dados.descricao, (StatusFeedback)dados.feedback, (string)dados.caminhoTela, nomeComponente);
            feedbackRepositorio.Inserir(feedback);
            feedbackRepositorio.Commit();

            return feedback;
        }

        public IQueryable<Feedback> ListarTodos()
        {
            // The query is deferred and runs only when enumerated, using the context created here.
            return new FeedbackRepository(new MelbeTroContext()).ListarTodos();
        }
    }
}
