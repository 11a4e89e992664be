/*
 * Builds chart-of-accounts style DRE listings for one company, either as a tree flattened
 * parent-first or as a flat query. DreEstruturado loads the company's rows into memory and walks
 * root rows, then their children and grandchildren. It turns each row into a DTO through
 * AdicionaDreEstruturado, which derives the level and the selectable flag. ListarTodas returns the
 * repository query itself. Each public method builds its own repository and context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public class DreAppService : IDreAppService
    {
        public IQueryable<DreEstruturadoDTO> DreEstruturado(int codigoEmpresa, string filtro = null)
        {
            DreRepository dreRepository = new DreRepository(new MelbeTroContext());
            List<DreEstruturadoDTO> lstLista = new List<DreEstruturadoDTO>();
            // From here on, every FindAll scans this in-memory list and does not query the
            // database again.
            List<Dre> lstTodasDre = dreRepository.Consultar(d => d.emp_id == codigoEmpresa).ToList();
            //Filtra todos os que não tem pai
            List<Dre> lstDrePai = lstTodasDre.FindAll(d => d.dre_pai == null);
            
            //Verifica se existe Filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                //Percorre DRE Pai
                foreach (Dre drePai in lstDrePai)
                {
                    //Busca subnivel 1
                    foreach (Dre dreNivel01 in lstTodasDre.FindAll(d => d.dre_pai == drePai.dre_id))
                    {
                        //Busca subnivel 2
                        List<Dre> lstDreNivel02 = lstTodasDre.FindAll(d => d.dre_pai == dreNivel01.dre_id && (d.dre_descricao.ToLower().Contains(filtro.ToLower()) || d.dre_codigoestruturado == filtro));

                        //Verifica se validade da sub
                        if (lstDreNivel02.Count > 0)
                        {
                            //Verifica se já possui o pai na lista
                            if (lstLista.Find(d => d.dre_id == drePai.dre_id) == null)
                                lstLista.Add(AdicionaDreEstruturado(drePai));

                            //Verifica se já possui o nível 1 na lista
                            if (lstLista.Find(d => d.dre_id == dreNivel01.dre_id) == null)
                                lstLista.Add(AdicionaDreEstruturado(dreNivel01));
                        }

                        // With a filter, only second-level rows are tested against it. Their root
                        // and first-level ancestors are added at most once thanks to the Find
                        // checks above, so they always precede the first match beneath them.
                        // Second-level rows are added without a duplicate check.
                        foreach (Dre dreNivel02 in lstDreNivel02)
                        {
                            lstLista.Add(AdicionaDreEstruturado(dreNivel02));
                        }
                    }
                }
            }
            //Lista todos
            else
            {
                // Without a filter, the order is depth-first: a root, then each child followed by
                // its own children. Rows more than two levels below a root never appear.
                foreach (Dre drePai in lstDrePai)
                {
                    //Adiciona DRE Pai
                    lstLista.Add(AdicionaDreEstruturado(drePai));

                    //Busca subnivel 1
                    foreach (Dre dreNivel01 in lstTodasDre.FindAll(d => d.dre_pai == drePai.dre_id))
                    {

                        lstLista.Add(AdicionaDreEstruturado(dreNivel01));

                        //Busca subnivel 2
                        foreach (Dre dreNivel02 in lstTodasDre.FindAll(d => d.dre_pai == dreNivel01.dre_id))
                        {
                            lstLista.Add(AdicionaDreEstruturado(dreNivel02));
                        }
                    }
                }
            }

            // Any further LINQ applied by the caller runs over this list in memory.
            return lstLista.AsQueryable();
        }

        private DreEstruturadoDTO AdicionaDreEstruturado(Dre dre)
        {
            DreEstruturadoDTO dreEstruturado = new DreEstruturadoDTO();
            dreEstruturado.dre_id = dre.dre_id;
            dreEstruturado.dre_analiticosintetico = dre.dre_analiticosintetico;
            dreEstruturado.dre_codigoestruturado = dre.dre_codigoestruturado;
            dreEstruturado.dre_descricao = dre.dre_descricao;
            dreEstruturado.dre_pai = dre.dre_pai;
            // The level is the count of dots in the structured code, so "3.1.2" splits into three
            // parts and gives level 2. A null code throws here.
            dreEstruturado.nivel = dre.dre_codigoestruturado.Split('.').Length - 1;
            //Pode somente ser selecionada se for analitico
            dreEstruturado.podeSelecionar = dre.dre_analiticosintetico == 0;
            return dreEstruturado;
        }

        public IQueryable<Dre> ListarTodas(int codigoEmpresa, string filtro = null)
        {
            DreRepository dreRepository = new DreRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(filtro))
            {
                // A row matches when its description contains the filter, ignoring case, or when
                // its structured code equals the filter exactly. The query is returned unexecuted.
                return dreRepository.Consultar(d => d.emp_id == codigoEmpresa
                                                    && (d.dre_descricao.ToLower().Contains(filtro.ToLower()) || d.dre_codigoestruturado == filtro));
            }
            else
            {
                return dreRepository.Consultar(d => d.emp_id == codigoEmpresa);
            }
        }
    }
}
