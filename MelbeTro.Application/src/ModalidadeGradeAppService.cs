/*
 * Manages grade modalities for a company, stored in one table where a parent modality has no
 * mgp_modalidade and each of its grades points to the parent's mgp_id. Inclusion and editing take
 * a dynamic payload holding the parent fields plus an optional grade list, and write the parent
 * before its grades. Deletion removes a parent's grades with it. Listing, lookup and sync download
 * only read, always filtered by emp_id. Every method builds its own repository over a new
 * MelbeTroContext, so no state is shared between calls.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using System;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers.FilterHelper;
using MelbeTro.Helpers.FilterHelper.Enums;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class ModalidadeGradeAppService : EntidadeDownloadAppService, IModalidadeGradeAppService
    {
        public ModalidadeGrade Incluir(int empresaId, dynamic modalidadeGrade)
        {
            // Each call gets a fresh context, so entities loaded or inserted here are not tracked
            // by other methods.
            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            var modalidade = new ModalidadeGrade(empresaId, (long?)modalidadeGrade.mgp_modalidade, (string)modalidadeGrade.mgp_descricao, (bool?)modalidadeGrade.mgp_imprimenaetiqueta);

            _modalidadeGradeRepository.Inserir(modalidade);

            // The parent must be committed before its grades are built, because the generated
            // mgp_id read on the next line becomes each grade's mgp_modalidade.
            _modalidadeGradeRepository.Commit();

            long id = modalidade.mgp_id;
			
			if (modalidadeGrade.grade != null)
			{
			// Each grade is stored as a child row under the new parent and committed on its own,
			// so a failure midway leaves the parent and the grades already saved.
			foreach (var grade in modalidadeGrade.grade){           
            
            var g = new ModalidadeGrade(empresaId, id, (string)grade.mgp_descricao, (bool)grade.mgp_imprimenaetiqueta);

            _modalidadeGradeRepository.Inserir(g);

            _modalidadeGradeRepository.Commit();     
			   }
			}
            return modalidade;

        }

        public bool Excluir(int empresaId, long modalidadeGradeId)
        {
            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            // The lookup matches both company and id, so an id belonging to another company is
            // treated as not found.
            ModalidadeGrade modalidadeDaGrade = _modalidadeGradeRepository.Buscar(m => m.emp_id == empresaId && m.mgp_id == modalidadeGradeId);

            // A missing row counts as already deleted and still returns true.
            if (modalidadeDaGrade == null)
                return true;

            // Only a parent, with no mgp_modalidade, has children; those are deleted first so the
            // single Commit below removes the parent and its grades together.
            if (!modalidadeDaGrade.mgp_modalidade.HasValue)
            {
                foreach (var grade in _modalidadeGradeRepository.Consultar(m => m.emp_id == empresaId && m.mgp_modalidade == modalidadeDaGrade.mgp_id))
                    _modalidadeGradeRepository.Deletar(grade);
            }

            _modalidadeGradeRepository.Deletar(modalidadeDaGrade);
            _modalidadeGradeRepository.Commit();

            return true;
        }

        public IQueryable<ModalidadeGrade> ListarModalidade(int codigoEmpresa, string filtro = null)
        {
            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            // With a filter the query is not limited to parents, so grades whose description
            // matches are returned as well.
            if (!string.IsNullOrEmpty(filtro))
            {
                var codigo = Convert.ToInt64(TextoHelper.RetornaNumeros(filtro));
                var filter = new Filter<ModalidadeGrade>();


                // Each space-separated word adds a StartsWith condition on the description, joined
                // by Or; for example "azul 10" matches descriptions starting with "azul" or with
                // "10".
                foreach (string p in filtro.Split(' '))
                {
                    filter.By("mgp_descricao", Operation.StartsWith, p, FilterStatementConnector.Or);
                }

                // The number taken from the filter by TextoHelper.RetornaNumeros is also tried as
                // an exact mgp_id, again joined by Or.
                filter.By("mgp_id", Operation.Equals, codigo, FilterStatementConnector.Or);


                return _modalidadeGradeRepository.Consultar(filter.BuildExpression()).Where(m => m.emp_id == codigoEmpresa);
            }
            // Without a filter only parent modalities are listed.
            return _modalidadeGradeRepository.Consultar(m => m.emp_id == codigoEmpresa && m.mgp_modalidade == null);
        }

        public IQueryable<ModalidadeGrade> BuscarModalidade(int codigoEmpresa, long modalidadeId)
        {
            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            // Returns the grades whose parent is modalidadeId, scoped to the company.
            return _modalidadeGradeRepository.Consultar(m => m.emp_id == codigoEmpresa && m.mgp_modalidade == modalidadeId);

        }

        public ModalidadeGrade Editar(dynamic modalidadeGrade)
        {
            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            long id = modalidadeGrade.mgp_id;

            // Only rows already present are changed; grades absent from the payload are kept and
            // none are added.
            var mod = _modalidadeGradeRepository.BuscarPorId(id);
            mod.SetMgp_Descricao((string)modalidadeGrade.mgp_descricao);
            mod.SetMgp_ImprimeNaEtiqueta((bool?)modalidadeGrade.mgp_imprimenaetiqueta);

            _modalidadeGradeRepository.Editar(mod);

            _modalidadeGradeRepository.Commit();

            if (modalidadeGrade.grade != null)
            {
                foreach (var grade in modalidadeGrade.grade)
                {
                    // Each grade is loaded by its own mgp_id from the payload and committed
                    // separately, after the parent's commit.
                    var mg = _modalidadeGradeRepository.BuscarPorId((long)grade.mgp_id);
                    mg.SetMgp_Descricao((string)grade.mgp_descricao);
                    mg.SetMgp_ImprimeNaEtiqueta((bool?)grade.mgp_imprimenaetiqueta);

                    _modalidadeGradeRepository.Editar(mg);
                    _modalidadeGradeRepository.Commit();
                }
            }

            return mod;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();

            ModalidadeGradeRepository _modalidadeGradeRepository = new ModalidadeGradeRepository(new MelbeTroContext());

            // Without a sync date every row of the company is sent; with one, only rows whose
            // data_sincro is later than that date.
            if (!dataSincro.HasValue)
            {
                retorno.dados = _modalidadeGradeRepository.Consultar(f => f.emp_id == codigoEmpresa);
            }
            else
            {
                retorno.dados = _modalidadeGradeRepository.Consultar(f => f.emp_id == codigoEmpresa && f.data_sincro > dataSincro);
            }

            retorno.total = 1;
            return retorno;
        }
    }
}
