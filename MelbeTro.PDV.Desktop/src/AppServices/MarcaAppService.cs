/*
 * Reads active brands from the local database and returns them as JSON, either as a full list or
 * as one page sorted by name. The paged form wraps the page rows and a total count in
 * RetornoPaginacao, so a caller can work out the number of pages. A non-empty filter narrows both
 * the rows and the total to names containing that text.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class MarcaAppService
    {
        public String ListarTodas()
        {
            // The raw SQL keeps only rows with mar_ativa = 1, and ToList reads them all before
            // serializing.
            string sqlMarcas = "select * from Marca where mar_ativa = 1";


            RepositorioBase<Marca> repositorioBaseMarca = new RepositorioBase<Marca>(new BancoDados());
            List<Marca> marcas = repositorioBaseMarca.ComandoSql(sqlMarcas).ToList();

            return JsonConvert.SerializeObject(marcas);
        }

        public String ListarTodosComPaginacao(int pagina, int nroRegistros, string order, string filtro = null)
        {
            RepositorioBase<Marca> repositorioMarcas = new RepositorioBase<Marca>(new BancoDados());
            IQueryable<Marca> dados;

            RetornoPaginacao<Marca> responseDTO = new RetornoPaginacao<Marca>();

            if (!String.IsNullOrEmpty(filtro))
            {
                dados = repositorioMarcas.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.mar_nome.Contains(filtro) && v.mar_ativa == true, v => v.mar_nome);
                responseDTO.dados = dados;
                // The total counts the active brands that match the filter, the pageable rows.
                responseDTO.total = repositorioMarcas.TotalRegistros(v => v.mar_nome.Contains(filtro) && v.mar_ativa == true);
            }
            else
            {
                // A null filter and an empty filter both take this branch, so the total counts
                // every active brand.
                dados = repositorioMarcas.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.mar_ativa == true, v => v.mar_nome);
                responseDTO.dados = dados;
                responseDTO.total = repositorioMarcas.TotalRegistros(v => v.mar_ativa == true);
            }


            return JsonConvert.SerializeObject(responseDTO);
        }
    }
}
