/*
 * Saves, lists and deletes placement rows (line, column, size, required flag, HTML) that tie an
 * additional field to a layout. Salvar first saves each incoming field through
 * CampoAdicionalAppService. It then updates the placement row named by the row's id, or inserts a
 * new one pointing at the saved field, and commits everything once at the end. Listar joins
 * placements to their fields by raw SQL, filtered by company. Each method builds its own context,
 * so no state is shared between calls, and Salvar and Excluir report any exception as false.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public class CampoAdicionalTransportadorAppService : ICampoAdicionalTransportadorAppService
    {
        public CampoAdicionalTransportadorAppService()
        {
        }

        /// <summary>
        /// dadosCampoAdicional is iterated as rows read by string key. Each row must carry
        /// cal_linha, cal_coluna, cal_tamanho, cal_campoobrigatorio and cal_html, plus cal_id,
        /// which may be null. A missing key or a value of the wrong type makes a cast throw, and
        /// the method returns false.
        /// </summary>
        public bool Salvar(int codigoEmpresa, dynamic dadosCampoAdicional)
        {
            try
            {
                // One repository serves the whole loop, so every edit and insert below waits for
                // the single Commit after the loop.
                CampoAdicionalTransportadorRepository campoAdicionalTransportadorRepository = new CampoAdicionalTransportadorRepository(new MelbeTroContext());
                CampoAdicionalAppService campoAdicionalAppService = new CampoAdicionalAppService();

                // Percorrendo cada campo adicional que foi recebido.
                foreach (dynamic dadosCampoAdicionalLinha in dadosCampoAdicional)
                {
                    // Pegando o campo adicional.
                    CampoAdicional campoAdicional = campoAdicionalAppService.Salvar(codigoEmpresa, dadosCampoAdicionalLinha);

                    // Campo adicional transportador.
                    long? codigoCampoAdicionalTransportador = (long?)dadosCampoAdicionalLinha["cal_id"];

                    // Verificando se já existe um id com esse campo adicional transportador.
                    if (codigoCampoAdicionalTransportador != null)
                    {
                        // Buscando as linhas do banco de dados para salvar.
                        CampoAdicionalTransportador campoAdicionalTransportador = campoAdicionalTransportadorRepository.Buscar(c => c.cat_id == codigoCampoAdicionalTransportador);

                        // On update only the layout values are overwritten; the stored link to
                        // cac_id is left as it is, so the campoAdicional saved above matters only
                        // on insert.
                        campoAdicionalTransportador.SetCat_coluna((int)dadosCampoAdicionalLinha["cal_coluna"]);
                        campoAdicionalTransportador.SetCat_linha((int)dadosCampoAdicionalLinha["cal_linha"]);
                        campoAdicionalTransportador.SetCat_tamanho((int)dadosCampoAdicionalLinha["cal_tamanho"]);
                        campoAdicionalTransportador.SetCat_campoobrigatorio((bool)dadosCampoAdicionalLinha["cal_campoobrigatorio"]);
                        campoAdicionalTransportador.SetCat_html((string)dadosCampoAdicionalLinha["cal_html"]);


                        campoAdicionalTransportadorRepository.Editar(campoAdicionalTransportador);
                    }
                    else
                    {
                        // Criando o campo adicional do transportador.
                        long codigoCampoAdicional = campoAdicional.cac_id;
                        // The new row points at campoAdicional.cac_id, which is why the field is
                        // saved before this branch runs.
                        string html = (string)dadosCampoAdicionalLinha["cal_html"];
                        int linha = (int)dadosCampoAdicionalLinha["cal_linha"];
                        int coluna = (int)dadosCampoAdicionalLinha["cal_coluna"];
                        int tamanho = (int)dadosCampoAdicionalLinha["cal_tamanho"];
                        bool campoObrigatorio = (bool)dadosCampoAdicionalLinha["cal_campoobrigatorio"];
                        CampoAdicionalTransportador campoAdicionalTransportador = new CampoAdicionalTransportador(codigoCampoAdicional,
                            html,
                            linha,
                            coluna,
                            tamanho,
                            campoObrigatorio
                            );

                        campoAdicionalTransportadorRepository.Inserir(campoAdicionalTransportador);
                    }
                }
                // If any row throws before this point, the commit is never reached.
                campoAdicionalTransportadorRepository.Commit();
            }
            catch (Exception excecao)
            {
                // Cast errors and errors from CampoAdicionalAppService.Salvar all end here, and
                // their detail is dropped.
                return false;
            }

            return true;
        }

        public IQueryable<CampoAdicionalEntidadeDTO> Listar(int codigoEmpresa)
        {
            // The repository is typed to the DTO only so the raw query below can be mapped onto
            // it.
            RepositoryBase<CampoAdicionalEntidadeDTO> campoAdicionalEntidadeDTO = new RepositoryBase<CampoAdicionalEntidadeDTO>(new MelbeTroContext());

            // Each list position fills the placeholder of the same index, so codigoEmpresa fills
            // {0}. The company filter uses campoadicional.emp_id because a placement row reaches
            // its company only through the join.
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();

            // empresa.
            parametros.Add(codigoEmpresa);

            // Consulta dos campos adicionais do transportador.
            string spsql = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionaltransportador.cat_id as identidade, campoadicionaltransportador.cat_linha as linha, campoadicionaltransportador.cat_coluna as coluna,
                            campoadicionaltransportador.cat_tamanho as tamanho, campoadicionaltransportador.cat_campoobrigatorio as campoobrigatorio, campoadicionaltransportador.cat_html as html
                            from campoadicionaltransportador
                            inner join campoadicional on (campoadicionaltransportador.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = {0}";

            // The cat_ columns are aliased (identidade, linha, coluna, tamanho, campoobrigatorio,
            // html), and the value is passed in parametros rather than formatted into the text.
            return campoAdicionalEntidadeDTO.ComandoSql(spsql, parametros);
        }

        /// <summary>
        /// An id with no matching row is not an error: nothing is deleted and the method still
        /// returns true. True therefore means no exception occurred, not that a row was removed.
        /// </summary>
        public bool Excluir(long codigoCampoAdicionalTransportador)
        {
            try
            {
                CampoAdicionalTransportadorRepository campoAdicionalTransportadorRepository = new CampoAdicionalTransportadorRepository(new MelbeTroContext());

                CampoAdicionalTransportador campoAdicionalTransportador = campoAdicionalTransportadorRepository.Buscar(c => c.cat_id == codigoCampoAdicionalTransportador);

                // Verificando se o campo adicional existe.
                if (campoAdicionalTransportador != null)
                {
                    campoAdicionalTransportadorRepository.Deletar(campoAdicionalTransportador);
                    // The commit sits inside the check, so a missing row costs no commit.
                    campoAdicionalTransportadorRepository.Commit();
                }
            }
            catch (Exception excecao)
            {
                return false;
            }
            return true;
        }


    }
}
