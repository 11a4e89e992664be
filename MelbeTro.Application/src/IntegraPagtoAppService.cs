/*
 * Records payment integration entries for a local and later changes their payment status. Every
 * method builds its repositories on the one context held by the service. A context passed to the
 * constructor is therefore shared with the caller, and a new one is created only when none is
 * given. New entries are built from a DTO plus the CNPJ of the loaded local. Later calls load the
 * stored entry by id and change only its payment status.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Data.Entity;
using System.Security;

namespace MelbeTro.Application
{
    public class IntegraPagtoAppService : IIntegraPagtoAppService
    {

        private MelbeTroContext _contexto;
        public IntegraPagtoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public IntegraPagto Incluir(long IdLocal, IntegraPagtoDTO dados)
        {
            var repository = new IntegraPagtoRepository(_contexto);
            var localRepository = new LocalRepository(_contexto);
            var local = localRepository.BuscarPorId(IdLocal);
            // Each nullable numeric DTO field is cast to its enum only when it has a value, so a
            // missing value stays null instead of failing the cast. The CNPJ number is taken from
            // the local loaded by IdLocal, not from the DTO.
            var integracao = new IntegraPagto(IdLocal, dados.imp_idintegracao, dados.imp_datainclusao, dados.imp_tipopgto == null ? null : (MelbeTro.Domain.Enuns.TipoPagamento?)dados.imp_tipopgto,
                dados.imp_metodopgto == null ? null : (MelbeTro.Domain.Enuns.MetodoPagamento?)dados.imp_metodopgto, dados.imp_submetodopgto == null ? null : (MelbeTro.Domain.Enuns.SubMetodoPagamento?)dados.imp_submetodopgto,
                dados.imp_statuspgto == null ? null : (MelbeTro.Domain.Enuns.StatusPagamento?)dados.imp_statuspgto, dados.imp_adquirinte, dados.imp_bandeiracartao, dados.imp_autorizacaonsu, dados.imp_autorizacao,
                dados.imp_valor, dados.imp_qtdeparcelas, dados.imp_json, local.loc_cnpj.Numero, dados.imp_cnpjadquirente, dados.adq_id);

            repository.Inserir(integracao);
            // Inserir and Salvar run on the shared context, so the new entry is written together
            // with anything else pending on it.
            repository.Salvar();
            return integracao;
        }
        public IntegraPagto EditarStatus(IntegraPagto integraPagamento)
        {
            var repository = new IntegraPagtoRepository(_contexto);
            var integracao = repository.BuscarPorId(integraPagamento.imp_id);
            // The incoming status is read with .Value, so it must not be null or an
            // InvalidOperationException is thrown. Of the argument, only imp_id and the status are
            // used.
            integracao.SetImp_StatusPagamento((MelbeTro.Domain.Enuns.StatusPagamento?)integraPagamento.imp_statuspgto.Value);
            repository.Editar(integracao);
            repository.Commit();
            return integracao;
        }
        public IntegraPagto Editar(long IdIntegracao)
        {
            var repository = new IntegraPagtoRepository(_contexto);
            var integracao = repository.BuscarPorId(IdIntegracao);
            // The status becomes NaoConciliado whatever its current value, and no other field is
            // touched.
            integracao.SetImp_StatusPagamento(MelbeTro.Domain.Enuns.StatusPagamento.NaoConciliado);
            repository.Editar(integracao);
            repository.Commit();
            return integracao;
        }

        public IntegraPagto Buscar(long id)
        {
            var repository = new IntegraPagtoRepository(_contexto);
            return repository.BuscarPorId(id);
        }
    }
}
