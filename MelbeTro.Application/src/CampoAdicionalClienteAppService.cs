/*
 * Reads, saves and deletes the per-client layout rows of additional fields, where each row links a
 * campoadicional definition to a line, column, size, required flag and html. Every method builds
 * its own context and repository, so no state is shared between calls. DownloadDados and Listar
 * run raw SQL filtered by company. Salvar first saves each field definition through
 * CampoAdicionalAppService, then updates or inserts the matching layout row. Salvar and Excluir
 * report any failure as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;

using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class CampoAdicionalClienteAppService : EntidadeDownloadAppService, ICampoAdicionalClienteAppService
    {
        /// <summary>
        /// Returns every campoadicionalCliente row whose parent campoadicional belongs to
        /// codigoEmpresa. codigoLocal, dataSincro, pagina and nroRegistros are not read, and total
        /// is fixed at 1, so the result is always a single page.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var contexto = new MelbeTroContext();
            var repositorio = new CampoAdicionalClienteRepository(contexto);

            var retornoDados = new RetornoSincroDTO
            {
                dados = repositorio.ComandoSql("select campoadicionalCliente.* from campoadicionalCliente inner join campoadicional on (campoadicionalCliente.cac_id = campoadicional.cac_id) where campoadicional.emp_id = " + codigoEmpresa.ToString()),
                total = 1
            };

            return retornoDados;
        }

        /// <summary>
        /// dadosCampoAdicional must be enumerable, and each item must be indexable by the cal_*
        /// keys read below; each item carries both the field definition and its layout.
        /// </summary>
        public bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                var contexto = new MelbeTroContext();
                var repositorio = new CampoAdicionalClienteRepository(contexto);

                CampoAdicionalAppService campoAdicionalLocalizarPorID = new CampoAdicionalAppService();

                foreach (var dado in dadosCampoAdicional)
                {
                    // The definition is saved before the layout so that a new layout row can take
                    // its cac_id. The update branch does not use the returned object.
                    CampoAdicional campoADicional = campoAdicionalLocalizarPorID.Salvar(codigoEmpresa, dado);
                    // A null cal_id marks a new layout row; any other value selects an existing
                    // row to update.
                    long? codigoCampoAdicionalCliente = (long?)dado["cal_id"];

                    if (codigoCampoAdicionalCliente != null)
                    {
                        // Only line, column, size, required flag and html are overwritten; the row
                        // keeps its existing cac_id.
                        CampoAdicionalCliente campoAdicionalCliente = repositorio.Buscar(c => c.cal_id == codigoCampoAdicionalCliente);

                        campoAdicionalCliente.SetCal_coluna((int)dado["cal_coluna"]);
                        campoAdicionalCliente.SetCal_linha((int)dado["cal_linha"]);
                        campoAdicionalCliente.SetCal_tamanho((int)dado["cal_tamanho"]);
                        campoAdicionalCliente.SetCal_campoobrigatorio((bool)dado["cal_campoobrigatorio"]);
                        campoAdicionalCliente.SetCal_html((string)dado["cal_html"]);

                        repositorio.Editar(campoAdicionalCliente);
                    }
                    else
                    {
                        long cac_id = campoADicional.cac_id;
                        string cal_html = (string)dado["cal_html"];
                        int cal_linha = (int)dado["cal_linha"];
                        int cal_coluna = (int)dado["cal_coluna"];
                        int cal_tamanho = (int)dado["cal_tamanho"];
                        bool cal_campoobrigatorio = (bool)dado["cal_campoobrigatorio"];

                        CampoAdicionalCliente campoAdicionalPreenchido = new CampoAdicionalCliente(cac_id, cal_html, cal_linha, cal_coluna, cal_tamanho, cal_campoobrigatorio);

                        repositorio.Inserir(campoAdicionalPreenchido);
                    }
                }

                // One commit after the loop writes this repository's inserts and edits for all
                // items together, so an exception inside the loop leaves none of them committed
                // here.
                repositorio.Commit();
            }
            catch (Exception)
            {
                // Any exception is reported only as false, including a failed cast of a dynamic
                // value such as a missing or non-integer cal_linha.
                return false;
            }
            return true;

        }

        public IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            var repositorio = new RepositoryBase<CampoAdicionalEntidadeDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            // codigoEmpresa is handed over in parametros to match the {0} placeholder, rather than
            // being joined into the SQL text.
            parametros.Add(codigoEmpresa);

            // The aliases rename the layout columns, so each result row joins the field definition
            // with its client layout as one CampoAdicionalEntidadeDTO.
            string comando = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalcliente.cal_id as identidade, campoadicionalcliente.cal_linha as linha, campoadicionalcliente.cal_coluna as coluna,
                            campoadicionalcliente.cal_tamanho as tamanho, campoadicionalcliente.cal_campoobrigatorio as campoobrigatorio, campoadicionalcliente.cal_html as html
                            from campoadicionalcliente
                            inner join campoadicional on (campoadicionalcliente.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";

            return repositorio.ComandoSql(comando, parametros);
        }

        public bool Excluir(long codigoCampoAdicionalCliente)
        {
            try
            {
                var contexto = new MelbeTroContext();
                var repositorio = new CampoAdicionalClienteRepository(contexto);

                CampoAdicionalCliente campoAdicionalCliente = repositorio.Buscar(c => c.cal_id == codigoCampoAdicionalCliente);

                // An unknown id is not an error: nothing is deleted or committed, and the method
                // still returns true.
                if (campoAdicionalCliente != null)
                {
                    repositorio.Deletar(campoAdicionalCliente);
                    repositorio.Commit();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
