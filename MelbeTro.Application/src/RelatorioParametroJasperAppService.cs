/*
 * Creates, edits, deletes and lists RelatorioParametroJasper records, which hold a report's
 * parameter settings such as rpj_linha, rpj_coluna, rpj_label, rpj_options and rpj_obrigatorio.
 * Incluir, Editar and ListarTodos run on the context given to the constructor, while Excluir opens
 * its own. ListarTodos picks one of four query shapes depending on whether a text filter and a
 * report id are supplied.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Application
{
    public class RelatorioParametroJasperAppService : IRelatorioParametroJasperAppService
    {
        /// <summary>
        /// Context shared by Incluir, Editar and ListarTodos; a null constructor argument makes the
        /// service create one.
        /// </summary>
        private MelbeTroContext _contexto;
        public RelatorioParametroJasperAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Builds a new record for relatorioId from relParametro's fields, then inserts it, saves
        /// it and returns it.
        /// </summary>
        public RelatorioParametroJasper Incluir(int relatorioId, ParametrosRelatorio relParametro)
        {
            RelatorioParametroJasperRepository relParametroJasperRepository = new RelatorioParametroJasperRepository(_contexto);
            RelatorioParametroJasper relatorioParametroJasper = new RelatorioParametroJasper(relatorioId, relParametro.rpj_linha, relParametro.rpj_coluna, relParametro.rpj_label, relParametro.rpj_placeholder,
                relParametro.rpj_mensagemobrigatorio, relParametro.rpj_tipoelemento, relParametro.rpj_obrigatorio, relParametro.rpj_options,
                relParametro.rpj_nomeelemento, relParametro.rpj_ordem);

            relParametroJasperRepository.Inserir(relatorioParametroJasper);
            relParametroJasperRepository.Salvar();

            return relatorioParametroJasper;
        }

        public RelatorioParametroJasper Editar(int relatorioId, ParametrosRelatorio relParametro)
        {
            RelatorioParametroJasperRepository relParametroJasperRepository = new RelatorioParametroJasperRepository(_contexto);
            // rpj_id must hold a value to find the record; the setters that follow copy each of
            // relParametro's ten settings onto the loaded record before it is saved.
            RelatorioParametroJasper relatorioParametroJasper = relParametroJasperRepository.BuscarPorId(relParametro.rpj_id.Value);

            relatorioParametroJasper.SetRpj_coluna(relParametro.rpj_coluna);
            relatorioParametroJasper.SetRpj_linha(relParametro.rpj_linha);
            relatorioParametroJasper.SetRpj_label(relParametro.rpj_label);
            relatorioParametroJasper.SetRpj_obrigatorio(relParametro.rpj_obrigatorio);
            relatorioParametroJasper.SetRpj_msgObrigatorio(relParametro.rpj_mensagemobrigatorio);
            relatorioParametroJasper.SetRpj_placeholder(relParametro.rpj_placeholder);
            relatorioParametroJasper.SetRpj_options(relParametro.rpj_options);
            relatorioParametroJasper.SetRpj_tipoElemento(relParametro.rpj_tipoelemento);
            relatorioParametroJasper.SetRpj_nomeElemento(relParametro.rpj_nomeelemento);
            relatorioParametroJasper.SetRpj_ordem(relParametro.rpj_ordem);

            relParametroJasperRepository.Editar(relatorioParametroJasper);
            relParametroJasperRepository.Salvar();

            return relatorioParametroJasper;
        }
        public RelatorioParametroJasper Excluir(int relatorioParametroId)
        {
            // Runs on a new context rather than _contexto and returns the entity it deleted.
            var relParametroJasperRepository = new RelatorioParametroJasperRepository(new MelbeTroContext());
            var relatorioParametronJasper = relParametroJasperRepository.BuscarPorId(relatorioParametroId);
            relParametroJasperRepository.Deletar(relatorioParametronJasper);
            relParametroJasperRepository.Commit();

            return relatorioParametronJasper;
        }

        public RetornoHttp<RelatorioParametroJasper> ListarTodos(long? codigoRelatorio = null, string filtro = null, int pagina = 1, int nroRegistros = 10, string ordem = null)
        {
            RelatorioParametroJasperRepository relParametroJasperRepository = new RelatorioParametroJasperRepository(_contexto);

            // codigoRelatorio.ToString() gives no text when codigoRelatorio is null, so these
            // IsNullOrEmpty checks test for a missing report id. With a filter only, the query is
            // a case-insensitive contains on rpj_nomeelemento, rpj_label or rpj_tipoelemento
            // across all reports.
            if (!String.IsNullOrEmpty(filtro) && String.IsNullOrEmpty(codigoRelatorio.ToString()))
            {
                return relParametroJasperRepository.ConsultarPaginacao(r => (r.rpj_nomeelemento.ToLower().Contains(filtro.ToLower()) || r.rpj_label.ToLower().Contains(filtro.ToLower())) ||
                    r.rpj_tipoelemento.ToLower().Contains(filtro.ToLower())
                    , pagina, nroRegistros, ordem);
            }
            else
            if (String.IsNullOrEmpty(filtro) && !String.IsNullOrEmpty(codigoRelatorio.ToString()))
            {
                // With a report id only, every parameter of that report is returned.
                return relParametroJasperRepository.ConsultarPaginacao(r => r.rel_id == codigoRelatorio, pagina, nroRegistros, ordem);
            }
            else
            if (!String.IsNullOrEmpty(filtro) && !String.IsNullOrEmpty(codigoRelatorio.ToString()))
            {
                // With both, the query keeps that report's parameters that also match the filter
                // on any of the three fields.
                return relParametroJasperRepository.ConsultarPaginacao(r => r.rel_id == codigoRelatorio && (r.rpj_nomeelemento.ToLower().Contains(filtro.ToLower())
                || r.rpj_label.ToLower().Contains(filtro.ToLower()) || r.rpj_tipoelemento.ToLower().Contains(filtro.ToLower())), pagina, nroRegistros, ordem);
            }

            // With neither, a null predicate is passed, using the same paging (page 1 of 10 by
            // default) and ordem.
            return relParametroJasperRepository.ConsultarPaginacao(null, pagina, nroRegistros, ordem);
        }
    }
}
