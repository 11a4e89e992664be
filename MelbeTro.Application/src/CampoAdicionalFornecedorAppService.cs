/*
 * Saves and reads a company's supplier-specific layout for its additional fields: row, column,
 * size, required flag and HTML. Salvar first saves each base additional field through
 * CampoAdicionalAppService, then updates or inserts the matching supplier record, and commits once
 * at the end. Listar returns base-field data joined with the layout for one company through raw
 * SQL, and Excluir removes one layout record. Each method builds its own repository over a new
 * MelbeTroContext, so calls share no state, and failures return false instead of throwing.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class CampoAdicionalFornecedorAppService : ICampoAdicionalFornecedorAppService
    {
        /// <summary>
        /// Each item of dadosCampoAdicional is read by string keys such as "cal_linha" and cast to
        /// the needed type. A missing key or a failed cast throws inside the try, so the method
        /// returns false.
        /// </summary>
        public bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                CampoAdicionalFornecedorRepository campoAdicionalFornecedorRepository = new CampoAdicionalFornecedorRepository(new MelbeTroContext());
                CampoAdicionalAppService campoAdicionalAppService = new CampoAdicionalAppService();

                foreach (var campoAdicional in dadosCampoAdicional)
                {
                    // The base field is saved before the supplier record, because the insert
                    // branch needs its cac_id.
                    CampoAdicional campoAdi = campoAdicionalAppService.Salvar(codigoEmpresa, campoAdicional);
                    // A non-null "cal_id" is looked up as the caf_id of an existing supplier
                    // record and updated. A null value creates a new record instead.
                    long? codigoCampoAdicionalFornecedor = (long?)campoAdicional["cal_id"];

                    if (codigoCampoAdicionalFornecedor != null)
                    {
                        // If no row matches and Buscar returns null, the setter call below throws
                        // and Salvar returns false.
                        CampoAdicionalFornecedor campoAdicionalFornecedor = campoAdicionalFornecedorRepository.Buscar(c => c.caf_id == codigoCampoAdicionalFornecedor);
                        campoAdicionalFornecedor.SetCaf_coluna((int)campoAdicional["cal_coluna"]);
                        campoAdicionalFornecedor.SetCaf_linha((int)campoAdicional["cal_linha"]);
                        campoAdicionalFornecedor.SetCaf_tamanho((int)campoAdicional["cal_tamanho"]);
                        campoAdicionalFornecedor.SetCaf_campoobrigatorio((bool)campoAdicional["cal_campoobrigatorio"]);
                        campoAdicionalFornecedor.SetCaf_html((string)campoAdicional["cal_html"]);
                        campoAdicionalFornecedorRepository.Editar(campoAdicionalFornecedor);
                    }
                    else
                    {
                        long cac_id = campoAdi.cac_id;
                        string caf_html = (string)campoAdicional["cal_html"];
                        int caf_linha = (int)campoAdicional["cal_linha"];
                        int caf_coluna = (int)campoAdicional["cal_coluna"];
                        int caf_tamanho = (int)campoAdicional["cal_tamanho"];
                        bool caf_campoobrigatorio = (bool)campoAdicional["cal_campoobrigatorio"];

                        CampoAdicionalFornecedor campoAdicionalFornecedor = new CampoAdicionalFornecedor(cac_id, caf_html, caf_linha, caf_coluna, caf_tamanho, caf_campoobrigatorio);

                        campoAdicionalFornecedorRepository.Inserir(campoAdicionalFornecedor);
                    }
                }
                // Supplier records from all items are committed together, after the loop. An
                // exception in any item skips this commit.
                campoAdicionalFornecedorRepository.Commit();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            // The company code is the only parameter and fills the {0} placeholder in the query.
            RepositoryBase<CampoAdicionalEntidadeDTO> repository = new RepositoryBase<CampoAdicionalEntidadeDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // The inner join leaves out base fields of the company that have no supplier record.
            // The emp_id filter applies to the base field, not to the supplier row.
            string strCampoAdicionalFornecedor = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalfornecedor.caf_id as identidade, campoadicionalfornecedor.caf_linha as linha, campoadicionalfornecedor.caf_coluna as coluna,
                            campoadicionalfornecedor.caf_tamanho as tamanho, campoadicionalfornecedor.caf_campoobrigatorio as campoobrigatorio, campoadicionalfornecedor.caf_html as html
                            from campoadicionalfornecedor
                            inner join campoadicional on (campoadicionalfornecedor.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";

            return repository.ComandoSql(strCampoAdicionalFornecedor, parametros);
        }

        public bool Excluir(long codigoCampoAdicionalFornecedor)
        {
            try
            {
                CampoAdicionalFornecedorRepository campoAdicionalFornecedorRepository = new CampoAdicionalFornecedorRepository(new MelbeTroContext());
                CampoAdicionalFornecedor campoAdicionalFornecedor = campoAdicionalFornecedorRepository.Buscar(c => c.caf_id == codigoCampoAdicionalFornecedor);

                // An id with no matching record is not an error: nothing is deleted and the method
                // still returns true.
                if (campoAdicionalFornecedor != null)
                {
                    campoAdicionalFornecedorRepository.Deletar(campoAdicionalFornecedor);
                    campoAdicionalFornecedorRepository.Commit();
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
