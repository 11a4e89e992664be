/*
 * Saves, lists and deletes CampoAdicionalVendedor records, which place an additional field by row,
 * column, size, required flag and HTML. Salvar walks a dynamic collection. For each item it first
 * saves the base field through CampoAdicionalAppService, then updates or inserts the matching
 * link. Listar reads one company's links joined with their base fields through raw SQL, and
 * Excluir removes one link by id. Each method builds its own context and repository, and Salvar
 * and Excluir report failures as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class CampoAdicionalVendedorAppService : MelbeTro.Domain.Interfaces.Application.ICampoAdicionalVendedorAppService
    {
        public bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                // One repository and context serve the whole loop, so every edit and insert waits
                // for the single Commit after it.
                var objetoRepositorio = new MelbeTro.Data.Repositories.CampoAdicionalVendedorRepository(new MelbeTro.Data.Context.MelbeTroContext());

                CampoAdicionalAppService campoAdicionalAppService = new CampoAdicionalAppService();

                foreach (var campoAdicional in dadosCampoAdicional)
                {
                    // The base field is saved before its link, including on updates, so a new link
                    // can take the cac_id of the entity returned here.
                    MelbeTro.Domain.Entities.CampoAdicional CampoAdicional = campoAdicionalAppService.Salvar(codigoEmpresa, campoAdicional);

                    // A null cal_id means a new link is inserted. A value selects the existing
                    // link whose cav_id equals it.
                    var codigoCampoAdicionalVendedor = (long?)campoAdicional["cal_id"];

                    if (codigoCampoAdicionalVendedor != null)
                    {
                        MelbeTro.Domain.Entities.CampoAdicionalVendedor CampoAdicionalVendedor = objetoRepositorio.Buscar(c => c.cav_id == codigoCampoAdicionalVendedor);

                        // Only the layout values change and the link keeps its cac_id. If the
                        // lookup yields null, these calls throw and Salvar returns false.
                        CampoAdicionalVendedor.SetCav_coluna((int)campoAdicional["cal_coluna"]);
                        CampoAdicionalVendedor.SetCav_linha((int)campoAdicional["cal_linha"]);
                        CampoAdicionalVendedor.SetCav_tamanho((int)campoAdicional["cal_tamanho"]);
                        CampoAdicionalVendedor.SetCav_campoobrigatorio((bool)campoAdicional["cal_campoobrigatorio"]);
                        CampoAdicionalVendedor.SetCav_html((string)campoAdicional["cal_html"]);

                        objetoRepositorio.Editar(CampoAdicionalVendedor);
                    }
                    else
                    {
                        // New links are tied to the base field saved above in this iteration, not
                        // to any id in the incoming item.
                        long codigoCampoAdicional = CampoAdicional.cac_id;
                        string html = (string)campoAdicional["cal_html"];
                        int linha = (int)campoAdicional["cal_linha"];
                        int coluna = (int)campoAdicional["cal_coluna"];
                        int tamanho = (int)campoAdicional["cal_tamanho"];
                        bool campoObrigatorio = (bool)campoAdicional["cal_campoobrigatorio"];

                        MelbeTro.Domain.Entities.CampoAdicionalVendedor CampoAdicionalVendedor = new MelbeTro.Domain.Entities.CampoAdicionalVendedor(codigoCampoAdicional, html, linha, coluna, tamanho, campoObrigatorio);

                        objetoRepositorio.Inserir(CampoAdicionalVendedor);
                    }
                }

                // This runs only if every item got through without an exception, and any earlier
                // failure skips it.
                objetoRepositorio.Commit();
            }
            catch (Exception)
            {
                // Any exception is swallowed and turned into false, such as a cast failing on a
                // missing or mistyped key.
                return false;
            }

            return true;
        }

        public IQueryable<MelbeTro.Domain.DTO.CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            var objetoRepositorio = new MelbeTro.Data.Repositories.RepositoryBase<MelbeTro.Domain.DTO.CampoAdicionalEntidadeDTO>(new MelbeTro.Data.Context.MelbeTroContext());

            var listaParametrosSql = new List<object>();

            // The company code is the only parameter, in the position matching the {0}
            // placeholder.
            listaParametrosSql.Add(codigoEmpresa);

            // The company filter sits on campoadicional, because links carry no company column of
            // their own and are reached through cac_id. Link columns are aliased to generic names.
            var comandoSql = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalvendedor.cav_id as identidade, campoadicionalvendedor.cav_linha as linha, campoadicionalvendedor.cav_coluna as coluna,
                            campoadicionalvendedor.cav_tamanho as tamanho, campoadicionalvendedor.cav_campoobrigatorio as campoobrigatorio, campoadicionalvendedor.cav_html as html
                            from campoadicionalvendedor
                            inner join campoadicional on (campoadicionalvendedor.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";


            return objetoRepositorio.ComandoSql(comandoSql, listaParametrosSql);
        }


        public bool Excluir(long codigoCampoAdicionalVendedor)
        {
            try
            {
                var objetoRepositorio = new MelbeTro.Data.Repositories.CampoAdicionalVendedorRepository(new MelbeTro.Data.Context.MelbeTroContext());

                MelbeTro.Domain.Entities.CampoAdicionalVendedor CampoAdicional = objetoRepositorio.Buscar(c => c.cav_id == codigoCampoAdicionalVendedor);

                // An unknown id is not treated as an error: nothing is deleted or committed, and
                // the method still returns true.
                if (CampoAdicional != null)
                {
                    objetoRepositorio.Deletar(CampoAdicional);
                    objetoRepositorio.Commit();
                }

            }
            catch (Exception)
            {
                // Failures in lookup, delete or commit are all reported as false.
                return false;
            }

            return true;
        }
    }
}
