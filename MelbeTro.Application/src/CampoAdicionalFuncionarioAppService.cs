/*
 * Manages the per-company layout of additional employee fields: where each field sits on the form,
 * its size, whether it is required and its HTML. Salvar takes a dynamic list of field entries and
 * first hands each one to CampoAdicionalAppService. It then updates or creates the matching layout
 * row and commits everything once at the end. Listar joins layout rows with their field
 * definitions for one company, and Excluir removes one layout row by its id. Each public method
 * builds its own repository and context, so no state is shared between calls.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;

namespace MelbeTro.Application
{
    public class CampoAdicionalFuncionarioAppService : ICampoAdicionalFuncionarioAppService
    {

        /// <summary>
        /// Returns true only when the whole loop and the final Commit finish without an exception;
        /// any failure is caught and reported as false.
        /// </summary>
        public Boolean Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                // A single repository, and so a single context, is used for every entry, so all
                // edits and inserts go out together at the Commit below.
                CampoAdicionalFuncionarioRepository campoAdicionalFuncionarioRepository = new CampoAdicionalFuncionarioRepository(new MelbeTroContext());

                CampoAdicionalAppService campoAdicionalAppService = new CampoAdicionalAppService();

                foreach (dynamic dadosCampoAdicionalFuncionario in dadosCampoAdicional)
                {
                    // Every entry is saved as a field definition before its layout row is handled,
                    // because a new layout row needs the resulting cac_id.
                    CampoAdicional campoAdicional = (CampoAdicional)campoAdicionalAppService.Salvar(codigoEmpresa, dadosCampoAdicionalFuncionario);

                    // The layout row's id is read from the cal_id key; when it is absent or null,
                    // the entry is treated as a new layout row.
                    long? codigoCampoAdicionalFuncionario = (long?)dadosCampoAdicionalFuncionario["cal_id"];

                    if (codigoCampoAdicionalFuncionario != null)
                    {
                        CampoAdicionalFuncionario campoAdicionalFuncionario = campoAdicionalFuncionarioRepository.Buscar(c => c.cfa_id == codigoCampoAdicionalFuncionario);

                        campoAdicionalFuncionario.SetCfa_coluna((int)dadosCampoAdicionalFuncionario["cal_coluna"]);

                        campoAdicionalFuncionario.SetCfa_linha((int)dadosCampoAdicionalFuncionario["cal_linha"]);

                        campoAdicionalFuncionario.SetCfa_tamanho((int)dadosCampoAdicionalFuncionario["cal_tamanho"]);

                        campoAdicionalFuncionario.SetCfa_campoobrigatorio((bool)dadosCampoAdicionalFuncionario["cal_campoobrigatorio"]);

                        campoAdicionalFuncionario.SetCfa_html((string)dadosCampoAdicionalFuncionario["cal_html"]);

                        campoAdicionalFuncionarioRepository.Editar(campoAdicionalFuncionario);
                    }
                    else
                    {
                        // A new layout row is linked to the field definition just returned by
                        // CampoAdicionalAppService.Salvar, not to an id from the input.
                        long cac_id = campoAdicional.cac_id;

                        string cfa_html = (string)dadosCampoAdicionalFuncionario["cal_html"];

                        int cfa_linha = (int)dadosCampoAdicionalFuncionario["cal_linha"];

                        int cfa_coluna = (int)dadosCampoAdicionalFuncionario["cal_coluna"];

                        int cfa_tamanho = (int)dadosCampoAdicionalFuncionario["cal_tamanho"];

                        bool cfa_campoobrigatorio = (bool)dadosCampoAdicionalFuncionario["cal_campoobrigatorio"];

                        CampoAdicionalFuncionario campoAdicionalFuncionario = new CampoAdicionalFuncionario(cac_id, cfa_html, cfa_linha, cfa_coluna, cfa_tamanho, cfa_campoobrigatorio);

                        campoAdicionalFuncionarioRepository.Inserir(campoAdicionalFuncionario);
                    }
                }

                // If an entry throws partway through the loop, this Commit is never reached, so
                // the edits and inserts staged through this repository are not committed.
                campoAdicionalFuncionarioRepository.Commit();
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        public IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            // The DTO repository is used here only to run raw SQL whose columns map onto
            // CampoAdicionalEntidadeDTO; some columns are aliased so that they fit the DTO.
            RepositoryBase<CampoAdicionalEntidadeDTO> campoAdicionalEntidadeDTORepository = new RepositoryBase<CampoAdicionalEntidadeDTO>(new MelbeTroContext());

            List<Object> parametros = new List<Object>();

            parametros.Add(codigoEmpresa);

            // The {0} placeholder is filled from the first item in parametros, the company code.
            // The inner join drops layout rows that have no field definition.
            string query = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalfuncionario.cfa_id as identidade, campoadicionalfuncionario.cfa_linha as linha, campoadicionalfuncionario.cfa_coluna as coluna,
                            campoadicionalfuncionario.cfa_tamanho as tamanho, campoadicionalfuncionario.cfa_campoobrigatorio as campoobrigatorio, campoadicionalfuncionario.cfa_html as html
                            from campoadicionalfuncionario
                            inner join campoadicional on (campoadicionalfuncionario.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";

            return campoAdicionalEntidadeDTORepository.ComandoSql(query, parametros);
        }

        public Boolean Excluir(long codigoCampoAdicionalFuncionario)
        {
            try
            {
                CampoAdicionalFuncionarioRepository campoAdicionalFuncionarioRepository = new CampoAdicionalFuncionarioRepository(new MelbeTroContext());

                CampoAdicionalFuncionario campoAdicionalFuncionario = campoAdicionalFuncionarioRepository.Buscar(c => c.cfa_id == codigoCampoAdicionalFuncionario);

                // An id that matches no row makes no change and still returns true.
                if (campoAdicionalFuncionario != null)
                {
                    campoAdicionalFuncionarioRepository.Deletar(campoAdicionalFuncionario);

                    campoAdicionalFuncionarioRepository.Commit();
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

    }
}
