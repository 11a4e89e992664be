/*
 * Manages card acquirers: it creates them, finds one by CNPJ or name, lists them, and supplies
 * them for download synchronization. Incluir, Buscar and Listar share the context held in
 * _contexto. Buscar tries an exact CNPJ match before falling back to name, while Listar uses
 * partial matching. DownloadDados works on a context of its own.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class AdquirenteCartaoAppService : EntidadeDownloadAppService, IAdquirenteCartaoAppService
    {
        private MelbeTroContext _contexto;
        /// <summary>
        /// When no context is passed, a new MelbeTroContext is created, so Incluir, Buscar and
        /// Listar on one instance all use the same context.
        /// </summary>
        public AdquirenteCartaoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        public AdquirenteCartao Incluir(AdquirenteCartaoDTO dados)
        {
            AdquirenteCartaoRepository repAdquirente = new AdquirenteCartaoRepository(_contexto);
            // This value is the fallback: any exception from building a CNPJ out of dados.adq_cnpj
            // is swallowed, and the acquirer is still saved using this fallback's Numero.
            CNPJ cnpjAdquirente = new CNPJ(string.Empty);
            try
            {
                cnpjAdquirente = new CNPJ(dados.adq_cnpj);
            }
            catch (Exception) { }

            AdquirenteCartao adquirente = new AdquirenteCartao(dados.adq_nome, cnpjAdquirente.Numero, true);
            repAdquirente.Inserir(adquirente);
            // The entity is only persisted by Commit; the same instance is then returned to the
            // caller.
            repAdquirente.Commit();

            return adquirente;
        }

        public AdquirenteCartao Buscar(string nome, string cnpj)
        {
            AdquirenteCartaoRepository repAquirente = new AdquirenteCartaoRepository(_contexto);
            AdquirenteCartao adquirente = null;

            //REMOVENDO CARACTERES
            cnpj = TextoHelper.RemoverFormatacao(cnpj);
            // If the cleaned CNPJ is null or empty, only the name search runs. Otherwise an exact
            // CNPJ match is tried first, with the name as fallback.
            if (!string.IsNullOrEmpty(cnpj))
            {
                //CONSULTAR APELO CNPJ
                adquirente = repAquirente.Buscar(b => b.adq_cnpj == cnpj);
                //CASO NÃO TENHA SIDO ENCONTRADO, CONSULTAR PELO NOME
                if (adquirente == null)
                {
                    // The name test is a substring match, so any acquirer whose name contains nome
                    // can be returned.
                    adquirente = repAquirente.Buscar(b => b.adq_nome.Contains(nome));
                }
            }
            else //CONSULTANDO PELO NOME
            {
                adquirente = repAquirente.Buscar(b => b.adq_nome.Contains(nome));
            }
            return adquirente;
        }

        public IQueryable<AdquirenteCartao> Listar(string nome, string cnpj)
        {
            AdquirenteCartaoRepository repAquirente = new AdquirenteCartaoRepository(_contexto);
            //CONSULTANDO PELO CNPJ
            if (!string.IsNullOrEmpty(cnpj))
            {
                // Unlike Buscar, this matches on the digits of cnpj as a substring, and nome is
                // ignored when cnpj is given. The IQueryable is lazy and is run later against
                // _contexto.
                return repAquirente.Consultar(b => b.adq_cnpj.Contains(TextoHelper.RetornaNumeros(cnpj)));
            }

            return repAquirente.Consultar(b => b.adq_nome.Contains(nome));
        }

        /// <summary>
        /// This returns every acquirer from a repository on a new context, not _contexto. The total
        /// is set to 1, whatever company, location, date or page arguments are passed.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            AdquirenteCartaoRepository repAquirenteCartao = new AdquirenteCartaoRepository(new MelbeTroContext());
            return new RetornoSincroDTO() { dados = repAquirenteCartao.ListarTodos(), total = 1 };
        }
    }
}
