/*
 * Saves, lists and deletes the layout settings (row, column, size, required flag, HTML) that place
 * additional fields on a company's product form. Saving first stores each field definition through
 * CampoAdicionalAppService and then inserts or updates its product layout record in a repository.
 * Listing joins layout records to their field definitions with raw SQL filtered by company. Each
 * public method builds its own context and reports failure by returning false rather than
 * throwing.
 */
using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace MelbeTro.Application
{
    public class CampoAdicionalProdutoAppService : ICampoAdicionalProdutoAppService
    {
        /// <summary>
        /// Takes a dynamic collection whose elements are indexed by "cal_" keys. A missing key or a
        /// value of the wrong type makes a cast throw, which the catch turns into false.
        /// </summary>
        public bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                CampoAdicionalProdutoRepository campoAdicionalProdutoRepository = new CampoAdicionalProdutoRepository(new MelbeTroContext());
                CampoAdicionalAppService campoAdicionalAppService = new CampoAdicionalAppService();

                foreach (var campoDinamico in dadosCampoAdicional)
                {
                    // The field definition is saved before its layout record because a new layout
                    // record needs the returned cac_id.
                    CampoAdicional campoAdicional = campoAdicionalAppService.Salvar(codigoEmpresa, campoDinamico);

                    // A non-null cal_id marks an existing layout record, matched against cap_id.
                    // Null means a new record, for example on a field's first save.
                    long? codigoCampoAdicionalProduto = (long?)campoDinamico["cal_id"];

                    if (codigoCampoAdicionalProduto.HasValue)
                    {
                        CampoAdicionalProduto campoAdicionalProduto = campoAdicionalProdutoRepository.Buscar(c => c.cap_id == codigoCampoAdicionalProduto);

                        // Only the layout values change on update. The record keeps its link to
                        // the field definition.
                        campoAdicionalProduto.SetCap_coluna((int)campoDinamico["cal_coluna"]);
                        campoAdicionalProduto.SetCap_linha((int)campoDinamico["cal_linha"]);
                        campoAdicionalProduto.SetCap_tamanho((int)campoDinamico["cal_tamanho"]);
                        campoAdicionalProduto.SetCap_campoobrigatorio((bool)campoDinamico["cal_campoobrigatorio"]);
                        campoAdicionalProduto.SetCap_html((string)campoDinamico["cal_html"]);

                        campoAdicionalProdutoRepository.Editar(campoAdicionalProduto);
                    }
                    else
                    {
                        CampoAdicionalProduto campoAdicionalProduto = new CampoAdicionalProduto(campoAdicional.cac_id, (string)campoDinamico["cal_html"],
                            (int)campoDinamico["cal_linha"], (int)campoDinamico["cal_coluna"], (int)campoDinamico["cal_tamanho"], (bool)campoDinamico["cal_campoobrigatorio"]);

                        campoAdicionalProdutoRepository.Inserir(campoAdicionalProduto);
                    }
                }

                // One commit after the loop, so the inserts and edits for the whole collection are
                // saved together. An exception thrown earlier skips the commit and the method
                // returns false.
                campoAdicionalProdutoRepository.Commit();
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            RepositoryBase<CampoAdicionalEntidadeDTO> repositoryBase = new RepositoryBase<CampoAdicionalEntidadeDTO>(new MelbeTroContext());

            List<dynamic> parametros = new List<dynamic>();

            parametros.Add(codigoEmpresa);

            // {0} is filled from the first entry of parametros, the company code. The aliases
            // rename the cap_ columns to names without the prefix.
            string comando = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalproduto.cap_id as identidade, campoadicionalproduto.cap_linha as linha, campoadicionalproduto.cap_coluna as coluna,
                            campoadicionalproduto.cap_tamanho as tamanho, campoadicionalproduto.cap_campoobrigatorio as campoobrigatorio, campoadicionalproduto.cap_html as html
                            from campoadicionalproduto
                            inner join campoadicional on (campoadicionalproduto.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";

            return repositoryBase.ComandoSql(comando, parametros);
        }

        public bool Excluir(long codigoCampoAdicionalProduto)
        {
            try
            {
                CampoAdicionalProdutoRepository campoAdicionalProdutoRepository = new CampoAdicionalProdutoRepository(new MelbeTroContext());
                var cap = campoAdicionalProdutoRepository.Buscar(c => c.cap_id == codigoCampoAdicionalProduto);
                // An id with no matching record deletes nothing and still returns true. Only an
                // exception returns false.
                if (cap != null)
                {
                    campoAdicionalProdutoRepository.Deletar(cap);
                    campoAdicionalProdutoRepository.Commit();
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }
    }
}
