/*
 * Application service for the company's payment conditions ("condição de pagamento"). It lists and
 * filters them per company, reads their installment ("parcelamento") and payment-method ("forma de
 * pagamento") relations, and creates, edits, deactivates and deletes them. It also serves active
 * conditions for synchronisation downloads. Most methods build their repositories on a freshly
 * created MelbeTroContext. The write methods share one context across the condition, method and
 * installment repositories, and commit in several steps. Installment rows are always written
 * through their own repository, while payment methods are attached through the condition's
 * FormasPagamentos collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.PdvSincro;
using API = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Application
{
    public class CondicaoPagamentoAppService : EntidadeDownloadAppService, ICondicaoPagamentoAppService
    {
        /// <summary>
        /// Context kept from construction; of the methods shown, only ListarPorQuantidade uses it.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// Falls back to a new MelbeTroContext when no context is passed in, so _contexto is never
        /// null after construction.
        /// </summary>
        public CondicaoPagamentoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// The description filter lower-cases both sides, so "Vista" matches "À vista" or "a
        /// vista"; a null or empty filter returns every condition of the company.
        /// </summary>
        public IQueryable<CondicaoPagamento> Listar(int codigoEmpresa, string filtro = null)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
                return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.cpg_descricao.ToLower().Contains(filtro.ToLower()));
            else
                return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa);
        }

        /// <summary>
        /// Matches on the number of installments: with quantidadeParcelas 3, it picks a condition
        /// of the company that has exactly three Parcelamentos, then loads that relation before
        /// returning it.
        /// </summary>
        public CondicaoPagamento ListarPorQuantidade(int codigoEmpresa, int quantidadeParcelas)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(_contexto);
            
            var obj = condicaoPagamentoRepository.Buscar(c => c.emp_id == codigoEmpresa && c.Parcelamentos.Count() == quantidadeParcelas);
            condicaoPagamentoRepository.carregarDadosRelacionados(obj, "Parcelamentos");
            
            return obj;
        }

        /// <summary>
        /// Returns only conditions linked to the given payment method, optionally narrowed by
        /// description; when codigoFormaPagamento is null it returns null instead of an empty
        /// query.
        /// </summary>
        public IQueryable<CondicaoPagamento> Listar(int codigoEmpresa, long? codigoFormaPagamento, string filtro = null)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());

            if (codigoFormaPagamento != null)
            {
                formaPagamentoRepository.Consultar(f => f.fpg_id == codigoFormaPagamento);
                
                if (!string.IsNullOrEmpty(filtro))
                    return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.FormasPagamentos.Any(f => f.fpg_id == codigoFormaPagamento) && c.cpg_descricao.ToLower().Contains(filtro.ToLower()));
                else
                    return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.FormasPagamentos.Any(f => f.fpg_id == codigoFormaPagamento));
            }

            return null;
        }

        /// <summary>
        /// Looks the condition up by both company and id, then loads its installments explicitly,
        /// so the returned query runs in memory over the loaded collection.
        /// </summary>
        public IQueryable<Parcelamento> ListarParcelamento(int codigoEmpresa, long codigoCondicaoPagamento)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());
            CondicaoPagamento objeto = condicaoPagamentoRepository.Buscar(cp => cp.emp_id == codigoEmpresa && cp.cpg_id == codigoCondicaoPagamento);
            condicaoPagamentoRepository.carregarDadosRelacionados(objeto, "Parcelamentos");
            return objeto.Parcelamentos.AsQueryable();
        }

        /// <summary>
        /// Same lookup as ListarParcelamento, but loads and returns the condition's payment
        /// methods.
        /// </summary>
        public IQueryable<FormaPagamento> ListarFormaPagamentoRelacionadas(int codigoEmpresa, long codigoCondicaoPagamento)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());
            CondicaoPagamento condicaoPagamento = condicaoPagamentoRepository.Buscar(cp => cp.emp_id == codigoEmpresa && cp.cpg_id == codigoCondicaoPagamento);
            condicaoPagamentoRepository.carregarDadosRelacionados(condicaoPagamento, "FormasPagamentos");
            return condicaoPagamento.FormasPagamentos.AsQueryable();
        }

        public IQueryable<CondicaoPagamento> ListarAtivos(int codigoEmpresa)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());

            // Compares against a nullable true, so rows whose cpg_ativo is null or false are left
            // out.
            return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.cpg_ativo == (bool?)true);
        }

        /// <summary>
        /// Soft delete: only the active flag is cleared. Any exception, including a missing id, is
        /// swallowed and reported as false.
        /// </summary>
        public bool Inativar(long condicaoPagamentoId)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());

            try
            {
                CondicaoPagamento condicaoPagamento = condicaoPagamentoRepository.BuscarPorId(condicaoPagamentoId);
                condicaoPagamento.SetCpg_Ativo(false);

                condicaoPagamentoRepository.Editar(condicaoPagamento);
                condicaoPagamentoRepository.Commit();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Updates an existing condition of the company from the API model. The plain fields are
        /// set first. The stored installments are then replaced as a whole, and the payment-method
        /// links are rebuilt. A final Editar/Commit persists the condition itself.
        /// </summary>
        public CondicaoPagamento Editar(int codigoEmpresa, API.CondicaoPagamento condicaoPagamento)
        {
            MelbeTroContext contexto = new MelbeTroContext();

            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(contexto);
            FormaPagamentoRepository formaPagamentoReepository = new FormaPagamentoRepository(contexto);
            ParcelamentoRepository parcelamentoRepository = new ParcelamentoRepository(contexto);

            long codigoCondicaoPagamento = condicaoPagamento.cpg_id;

            CondicaoPagamento objeto = condicaoPagamentoRepository.Buscar(cp => cp.emp_id == codigoEmpresa && cp.cpg_id == codigoCondicaoPagamento);
            condicaoPagamentoRepository.carregarDadosRelacionados(objeto, "Parcelamentos");

            objeto.SetCpg_Descricao(condicaoPagamento.cpg_descricao);
            objeto.SetCpg_Ativo(condicaoPagamento.cpg_ativo);
            
            //Editando campos opcionais [desconto, juros]
            objeto.SetCpg_DescontoPadrao(condicaoPagamento.cpg_descontopadrao);
            objeto.SetCpg_PercentualJuros(condicaoPagamento.cpg_percentualjuros);

            // Every existing installment is deleted and committed before any new one is inserted.
            // As a result, when mostraParcela is false or the incoming list is empty, the
            // condition is left with no installments.
            if (objeto.Parcelamentos.Count > 0)
            {
                // ToList copies the collection first, so deleting rows does not modify the
                // collection being enumerated.
                foreach (Parcelamento parcela in objeto.Parcelamentos.ToList())
                {
                    parcelamentoRepository.Deletar(parcela);
                }
                parcelamentoRepository.Commit();
            }

            if (condicaoPagamento.mostraParcela && condicaoPagamento.parcelamento.Count() > 0)
            {
                // The items are read as dynamic, so the casts to int and decimal are resolved at
                // run time and throw if a field cannot be converted.
                foreach (dynamic i in condicaoPagamento.parcelamento)
                {
                    // New installments take the condition id from the incoming API model, not from
                    // the loaded entity.
                    long id = condicaoPagamento.cpg_id;

                    Parcelamento obj = new Parcelamento(id, (int)i.pcl_numeroparcela, (int)i.pcl_numerodias, (decimal)i.pcl_percparcela);
                    parcelamentoRepository.Inserir(obj);
                }
                parcelamentoRepository.Commit();
            }

            condicaoPagamentoRepository.carregarDadosRelacionados(objeto, "FormasPagamentos");

            // A non-empty incoming list replaces all current links with the methods looked up by
            // id. An empty list removes every link.
            if (condicaoPagamento.formasPagamento.Count > 0)
            {
                foreach (FormaPagamento formaPagamento in objeto.FormasPagamentos.ToList())
                {
                    objeto.FormasPagamentos.Remove(formaPagamento);
                }

                foreach (API.FormaPagamento formaPagamento in condicaoPagamento.formasPagamento)
                {
                    FormaPagamento forma = formaPagamentoReepository.BuscarPorId((int)formaPagamento.fpg_id);
                    objeto.FormasPagamentos.Add(forma);
                }

            }
            else
            {
                objeto.FormasPagamentos.Clear();
            }

            condicaoPagamentoRepository.Editar(objeto);
            condicaoPagamentoRepository.Commit();

            return objeto;
        }

        /// <summary>
        /// Creates a condition for the company from the API model. Payment methods are attached
        /// before the first commit; installments are inserted only after that commit.
        /// </summary>
        public CondicaoPagamento Incluir(int codigoEmpresa, API.CondicaoPagamento condicaoPagamento)
        {
            MelbeTroContext contexto = new MelbeTroContext();

            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(contexto);
            FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(contexto);
            ParcelamentoRepository parcelamentoRepository = new ParcelamentoRepository(contexto);

            // The last two constructor arguments are passed as null; discount and interest are
            // then set through their setters.
            CondicaoPagamento objeto = new CondicaoPagamento(codigoEmpresa, condicaoPagamento.cpg_descricao, condicaoPagamento.cpg_ativo, null, null);

            objeto.SetCpg_DescontoPadrao(condicaoPagamento.cpg_descontopadrao);
            objeto.SetCpg_PercentualJuros(condicaoPagamento.cpg_percentualjuros);

            if (condicaoPagamento.formasPagamento.Count > 0)
            {
                objeto.FormasPagamentos = new List<FormaPagamento>();

                foreach (API.FormaPagamento formaPagamento in condicaoPagamento.formasPagamento)
                {
                    FormaPagamento forma = formaPagamentoRepository.BuscarPorId((int)formaPagamento.fpg_id);
                    objeto.FormasPagamentos.Add(forma);
                }
            }
            
            condicaoPagamentoRepository.Inserir(objeto);
            condicaoPagamentoRepository.Commit();

            // Installments are built from objeto.cpg_id as it stands after the first Commit, so
            // they are inserted in a second step rather than together with the condition.
            if (condicaoPagamento.parcelamento.Count() > 0)
            {
                objeto.Parcelamentos = new List<Parcelamento>();

                foreach (var i in condicaoPagamento.parcelamento)
                {
                    Parcelamento obj = new Parcelamento(objeto.cpg_id, i.pcl_numeroparcela, i.pcl_numerodias, i.pcl_percparcela);
                    parcelamentoRepository.Inserir(obj);
                }

                parcelamentoRepository.Commit();
            }
            return objeto;
        }

        /// <summary>
        /// Deletes the condition and all of its data. Installments are deleted and committed first,
        /// then the payment-method links are removed, then the condition itself. The method returns
        /// true whenever it completes without throwing.
        /// </summary>
        public bool Excluir(long codigoCondicaoPagamento)
        {
            MelbeTroContext contexto = new MelbeTroContext();

            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(contexto);
            ParcelamentoRepository parcelamentoRepository = new ParcelamentoRepository(contexto);

            CondicaoPagamento objeto = condicaoPagamentoRepository.BuscarPorId(codigoCondicaoPagamento);
            condicaoPagamentoRepository.carregarDadosRelacionados(objeto, "Parcelamentos");
            condicaoPagamentoRepository.carregarDadosRelacionados(objeto, "FormasPagamentos");

            foreach (Parcelamento parcela in objeto.Parcelamentos.ToList())
            {
                parcelamentoRepository.Deletar(parcela);
            }

            parcelamentoRepository.Commit();

            // Only the link entries are removed here; the FormaPagamento records themselves are
            // not deleted.
            foreach (FormaPagamento formaPagamento in objeto.FormasPagamentos.ToList())
            {
                objeto.FormasPagamentos.Remove(formaPagamento);
            }

            condicaoPagamentoRepository.Deletar(objeto);
            condicaoPagamentoRepository.Commit();

            return true;
        }

        /// <summary>
        /// Runs raw SQL. The description is wrapped in % wildcards, so "vista" becomes "%vista%".
        /// That value and the company id fill {0} and {1}, in the order they were added to param.
        /// </summary>
        public IEnumerable<CondicaoPagamento> BuscarCondicaoPagamento(int codigoEmpresa, string descricaoPagamento)
        {
            RepositoryBase<CondicaoPagamento> repoBuscarCondicaoPagamento = new RepositoryBase<CondicaoPagamento>(new MelbeTroContext());
            List<object> param = new List<object>();
            param.Add("%" + descricaoPagamento + "%");
            param.Add(codigoEmpresa);

            // ilike is PostgreSQL's case-insensitive LIKE, so this query is tied to that database.
            string query = @" SELECT distinct * from CondicaoPagamento WHERE cpg_descricao ilike {0} and emp_id = {1}";

            return repoBuscarCondicaoPagamento.ComandoSql(query, param);
        }

        #region SINCRONIZACAO
        /// <summary>
        /// Without dataSincro it returns every active condition of the company. With a date, it
        /// returns only active rows whose data_sincro is later than that date. pagina and
        /// nroRegistros play no part in the query.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO d = new RetornoSincroDTO();
            CondicaoPagamentoRepository repo = new CondicaoPagamentoRepository(new MelbeTroContext());

            if (dataSincro == null)
            {
                d.dados = repo.Consultar(c => c.emp_id == codigoEmpresa && c.cpg_ativo == true);
            }
            else
            {
                d.dados = repo.Consultar(c => c.emp_id == codigoEmpresa && c.cpg_ativo == true && c.data_sincro > dataSincro);
            }
            // total is set to 1 regardless of how many rows the query yields.
            d.total = 1;
            
            return d;
            
        }

        #endregion

        /// <summary>
        /// Unlike the Listar overload, this does not check for a null payment method. A null
        /// codigoFormaPagamento is passed straight into the Any comparison, and a query is always
        /// returned.
        /// </summary>
        public IQueryable<CondicaoPagamento> ListarCondicaoPgtoRelacionada(int codigoEmpresa, long? codigoFormaPagamento, string filtro = null)
        {
            CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
                return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.FormasPagamentos.Any(f => f.fpg_id == codigoFormaPagamento) && c.cpg_descricao.ToLower().Contains(filtro.ToLower()));
            else
                return condicaoPagamentoRepository.Consultar(c => c.emp_id == codigoEmpresa && c.FormasPagamentos.Any(f => f.fpg_id == codigoFormaPagamento));
        }
    }
}
