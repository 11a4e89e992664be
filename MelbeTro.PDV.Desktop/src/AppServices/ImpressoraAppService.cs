/*
 * Lists, pages, creates, edits and deletes printer records in the local database for the desktop
 * front end. Reads return JSON, writes take the record as a JSON string, and each method opens its
 * own repository.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Linq;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ImpressoraAppService
    {
        public string ListarTodas(string filtro = null)
        {
            RepositorioBase<Impressora> repImpressoras = new RepositorioBase<Impressora>(new BancoDados());

            if (!string.IsNullOrEmpty(filtro))
            {
                // With a filter, a printer is listed when the text appears in either its
                // description or its network name.
                return JsonConvert.SerializeObject(repImpressoras.ListarTodos().Where(i => i.imp_descricao.Contains(filtro) || i.imp_nomerede.Contains(filtro)));
            }
            else
            {
                return JsonConvert.SerializeObject(repImpressoras.ListarTodos());
            }
        }

        /// <summary>
        /// Only the description is filtered here, and the page is sorted by description. The total
        /// counts the matching rows when a filter is given and all rows when none is.
        /// </summary>
        public string ListarTodasComPaginacao(int pagina, int nroRegistros, string order, string filtro = null)
        {
            IQueryable<Impressora> lstVendedores;
            RepositorioBase<Impressora> repImpressoras = new RepositorioBase<Impressora>(new BancoDados());

            RetornoPaginacao<Impressora> retorno = new RetornoPaginacao<Impressora>();

            if (!string.IsNullOrEmpty(filtro))
            {
                lstVendedores = repImpressoras.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.imp_descricao.Contains(filtro), v => v.imp_descricao);
                retorno.dados = lstVendedores;
                retorno.total = repImpressoras.TotalRegistros(v => v.imp_descricao.Contains(filtro));
            }
            else
            {
                lstVendedores = repImpressoras.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, null, v => v.imp_descricao);
                retorno.dados = lstVendedores;
                retorno.total = repImpressoras.ListarTodos().Count();
            }

            return JsonConvert.SerializeObject(retorno);

        }

        /// <summary>
        /// At run time dados must hold a JSON string, since
        /// JavaScriptSerializer.Deserialize&lt;T&gt; takes a string. Returns true once Incluir
        /// returns.
        /// </summary>
        public bool Inserir(dynamic dados)
        {
            var jss = new JavaScriptSerializer();
            Impressora lanc = jss.Deserialize<Impressora>(dados);

            var repImpressora = new RepositorioBase<Impressora>(new BancoDados());
            repImpressora.Incluir(lanc);

            return true;
        }

        /// <summary>
        /// Loads the stored printer by the Id in the payload and copies only description, label
        /// height and width, network name, DPI, language and brand onto it. Any other column keeps
        /// its stored value.
        /// </summary>
        public bool Editar(dynamic dados)
        {
            var jss = new JavaScriptSerializer();
            Impressora lanc = jss.Deserialize<Impressora>(dados);

            var repImpressora = new RepositorioBase<Impressora>(new BancoDados());
            var entidadeAntiga = repImpressora.BuscarPorId(lanc.Id);

            entidadeAntiga.imp_descricao = lanc.imp_descricao;
            entidadeAntiga.imp_alturaetiqueta = lanc.imp_alturaetiqueta;
            entidadeAntiga.imp_larguraetiqueta = lanc.imp_larguraetiqueta;
            entidadeAntiga.imp_nomerede = lanc.imp_nomerede;
            entidadeAntiga.imp_dpi = lanc.imp_dpi;
            entidadeAntiga.imp_linguagem = lanc.imp_linguagem;
            entidadeAntiga.imp_marca = lanc.imp_marca;      

            repImpressora.Editar(entidadeAntiga);

            return true;

        }

        /// <summary>
        /// Looks the printer up by id and passes the loaded entity to Deletar.
        /// </summary>
        public bool Excluir(long id)
        {
            var repImpressora = new RepositorioBase<Impressora>(new BancoDados());

            var impressora = repImpressora.BuscarPorId(id);

            repImpressora.Deletar(impressora);

            return true;
        }
    }
}
