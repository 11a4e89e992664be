/*
 * Reads and writes a company's additional custom fields through a repository that each method
 * builds on its own new context. DownloadDados returns every field row of one company for
 * synchronization. Salvar upserts a field from dynamic key/value data and commits. Listar narrows
 * a company's fields by an optional text filter and by the screen (client, supplier, product and
 * so on) they are linked to. No state is kept between calls.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    /// <summary>
    /// Inherits the download contract from EntidadeDownloadAppService, which DownloadDados
    /// overrides, and adds the save and list operations.
    /// </summary>
    public class CampoAdicionalAppService : EntidadeDownloadAppService, ICampoAdicionalAppService
    {
        /// <summary>
        /// Only codigoEmpresa shapes the result; dataSincro, pagina and nroRegistros do not change
        /// the query.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0,int nroRegistros=0)
        {
            var campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());

            // total is set to 1 whatever number of rows the raw SQL query returns.
            return new RetornoSincroDTO()
            {
                dados = campoAdicionalRepository.ComandoSql("select * from campoadicional where emp_id = " + codigoEmpresa),
                total = 1
            };
        }

        /// <summary>
        /// Inserts a new field or edits an existing one, chosen by whether cac_id names a row of
        /// the same company, then commits. The data must carry keys such as cac_titulo, cac_nome,
        /// cac_tipocampo, cac_numerocasasdecimais and cac_numeromaximocaracteres; cac_tipocampo is
        /// cast to int and the numeric limits to int?, so they may be null.
        /// </summary>
        public CampoAdicional Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            var campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());
            CampoAdicional campoAdicional = null;
            // A null cac_id skips the lookup, so the record is treated as new.
            if (((long?)dadosCampoAdicional["cac_id"]).HasValue)
                campoAdicional = campoAdicionalRepository.BuscarPorId((long)dadosCampoAdicional["cac_id"]);
            // A cac_id owned by another company is discarded, so the call creates a new row for
            // codigoEmpresa instead of editing the other company's row. For example, cac_id 7 with
            // emp_id 2, sent with codigoEmpresa 5, inserts a new field for company 5.
            if (campoAdicional != null && campoAdicional.emp_id != codigoEmpresa)
                campoAdicional = null;
            if (campoAdicional == null)
            {
                var cac_titulo = (string)dadosCampoAdicional["cac_titulo"];
                var cac_nome = (string)dadosCampoAdicional["cac_nome"];                
                var cac_descricao = (string)dadosCampoAdicional["cac_descricao"];
                var cac_tipoCampo = (int)dadosCampoAdicional["cac_tipocampo"];
                var cac_opcoesSelect = (string)dadosCampoAdicional["cac_opcoesselect"];                
                var cac_placeholder = (string)dadosCampoAdicional["cac_placeholder"];                
                var cac_valorpadrao = (string)dadosCampoAdicional["cac_valorpadrao"];                
                var cac_numeroCasasDecimais = (int?)dadosCampoAdicional["cac_numerocasasdecimais"];                
                var cac_numeroMaximoCaracteres = (int?)dadosCampoAdicional["cac_numeromaximocaracteres"];    
                // The integer cac_tipocampo is cast to TipoCampoAdicional and codigoEmpresa
                // becomes the owner of the new field.
                campoAdicional = new CampoAdicional(codigoEmpresa, cac_titulo, cac_nome, cac_descricao,(TipoCampoAdicional)cac_tipoCampo,
                                                           cac_opcoesSelect, cac_placeholder, cac_valorpadrao,cac_numeroCasasDecimais, cac_numeroMaximoCaracteres);
                campoAdicionalRepository.Inserir(campoAdicional);
            }
            else
            {
                campoAdicional.SetCac_nome((string)dadosCampoAdicional["cac_nome"]);
                campoAdicional.SetCac_titulo((string)dadosCampoAdicional["cac_titulo"]);
                campoAdicional.SetCac_descricao((string)dadosCampoAdicional["cac_descricao"]);
                campoAdicional.SetCac_tipoCampo((int)dadosCampoAdicional["cac_tipocampo"]);
                campoAdicional.SetCac_numeroCasasDecimais((int?)dadosCampoAdicional["cac_numerocasasdecimais"]);
                campoAdicional.SetCac_numeroMaximoCaracteres((int?)dadosCampoAdicional["cac_numeromaximocaracteres"]);
                campoAdicional.SetCac_opcoesSelect((string)dadosCampoAdicional["cac_opcoesselect"]);
                campoAdicional.SetCac_placeholder((string)dadosCampoAdicional["cac_placeholder"]);
                campoAdicional.SetCac_valorpadrao((string)dadosCampoAdicional["cac_valorpadrao"]);
                // On edit, cac_model is set from the same cac_nome value, so both stay equal after
                // an update.
                campoAdicional.SetCac_model((string)dadosCampoAdicional["cac_nome"]);
                campoAdicionalRepository.Editar(campoAdicional);
            }
             
            // A single commit at the end persists either the insert or the edit.
            campoAdicionalRepository.Commit();

            // Returns the entity as inserted or edited.
            return campoAdicional;
        }

        /// <summary>
        /// The query runs on the database except on the unfiltered path without a screen, which is
        /// materialized.
        /// </summary>
        public IQueryable<CampoAdicional> Listar(int codigoEmpresa, string filtro = null,int? telaCampoAdicional = null)
        {
            var campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());
            // Each screen case keeps only fields with at least one link row in that screen's
            // collection whose cac_id equals the field's own.
            if (telaCampoAdicional != null)
                switch ((TelaCampoAdicional)telaCampoAdicional)
                {
                    case TelaCampoAdicional.Cliente:
                        // A non-empty filter matches, ignoring case, as a substring of
                        // description, name or title. For example, "cor" matches a title of "Cor
                        // do Item".
                        if(!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalCliente.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalCliente.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                    case TelaCampoAdicional.Fornecedor:
                        if (!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalFornecedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalFornecedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                    case TelaCampoAdicional.Transportador:
                        if (!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalTransportador.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalTransportador.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                    case TelaCampoAdicional.Vendedor:
                        if (!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalVendedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalVendedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                    case TelaCampoAdicional.Funcionario:
                        if (!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalFuncionario.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalFuncionario.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                    case TelaCampoAdicional.Produto:
                        if (!string.IsNullOrEmpty(filtro))
                            return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())) && c.CampoAdicionalProduto.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && c.CampoAdicionalProduto.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                }
            else if (!string.IsNullOrEmpty(filtro))
                return campoAdicionalRepository.Consultar(c => c.emp_id == codigoEmpresa && (c.cac_descricao.ToLower().Contains(filtro.ToLower()) || c.cac_nome.ToLower().Contains(filtro.ToLower()) || c.cac_titulo.ToLower().Contains(filtro.ToLower())));

            // Reached when no screen is given and the filter is null or empty, and also when
            // telaCampoAdicional names no listed screen, in which case the filter is not applied.
            // Rows are grouped by cac_nome and the first of each group is kept, so two fields
            // named "cor" give one result. ToList runs the query here, and AsQueryable wraps the
            // in-memory list.
            return campoAdicionalRepository.Consultar(m => m.emp_id == codigoEmpresa).GroupBy(c => c.cac_nome).Select(c => c.First()).ToList().AsQueryable();
        }
    
    }
}
