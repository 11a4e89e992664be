/*
 * Lists, creates, edits and deletes the VigenciaFiscal records of an empresa through
 * VigenciaFiscalRepository. Only Incluir runs inside a UnitOfWork with rollback; the other methods
 * open a new MelbeTroContext per call and commit it directly.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class VigenciaFiscalAppService: IVigenciaFiscalAppService
    {
        private MelbeTroContext _contexto;
        public VigenciaFiscalAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null) ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// With a filtro, a record matches when its description contains the filtro, ignoring case,
        /// or when vig_id equals the number parsed from filtro.RetornaNumeros(). If that parse
        /// fails, nroFiltro is 0 and the id test compares against 0. Without a filtro, every record
        /// of the empresa is paged. The defaults are page 1 with 10 rows.
        /// </summary>
        public RetornoHttp<VigenciaFiscal> Listar(int codigoEmpresa, string filtro = null, int pagina = 1, int nroRegistros = 10, string ordem = null)
        {
            var repositorio = new VigenciaFiscalRepository(new MelbeTroContext());

            if (!String.IsNullOrEmpty(filtro))
            {
                long nroFiltro;
                long.TryParse(filtro.RetornaNumeros(), out nroFiltro);
                return repositorio.ConsultarPaginacao(v => v.emp_id == codigoEmpresa &&
                                                            (v.vig_descricao.ToLower().Contains(filtro.ToLower()) ||
                                                            v.vig_id == nroFiltro), pagina, nroRegistros, ordem);
            }
            else
            {
                return repositorio.ConsultarPaginacao(v => v.emp_id == codigoEmpresa, pagina, nroRegistros, ordem);
            }
        }

        public VigenciaFiscal Incluir(int codigoEmpresa, string vig_descricao, DateTime vig_datainicial)
        {

            using (var uow = new UnitOfWork())
            {
                try
                {
                    // The repository uses uow.contexto, so the insert and Salvar fall under the
                    // following uow.Commit or the uow.Rollback below.
                    var repositorio = new VigenciaFiscalRepository(uow.contexto);
                    var vigenciaFiscal = new VigenciaFiscal(codigoEmpresa, vig_descricao, vig_datainicial);
                    repositorio.Inserir(vigenciaFiscal);
                    repositorio.Salvar();
                    uow.Commit();

                    return vigenciaFiscal;
                }
                catch (Exception ex)
                {
                    // Any failure while building, inserting or saving rolls the unit of work back,
                    // and the exception is then thrown again to the caller.
                    uow.Rollback();
                    throw ex;
                }
            }
        }
        public VigenciaFiscal Editar(long vig_id, int codigoEmpresa, string vig_descricao, DateTime vig_datainicial)
        {
            var repositorio = new VigenciaFiscalRepository(new MelbeTroContext());

            // vig_id must exist. The loaded entity is changed in place through its setters,
            // including its emp_id, and then saved.
            var vigencia = repositorio.BuscarPorId(vig_id);

            vigencia.SetEmp_Id(codigoEmpresa);
            vigencia.SetVig_Descricao(vig_descricao);
            vigencia.SetVig_DataInicial(vig_datainicial);

            repositorio.Editar(vigencia);
            repositorio.Commit();

            return vigencia;
        }

        public bool Excluir(long vig_id)
        {
            var repositorio = new VigenciaFiscalRepository(new MelbeTroContext());

            // Returns true whenever no exception is raised; the result carries no other outcome.
            var vigencia = repositorio.BuscarPorId(vig_id);

            repositorio.Deletar(vigencia);
            repositorio.Commit();
            return true;
        }

    }
}
