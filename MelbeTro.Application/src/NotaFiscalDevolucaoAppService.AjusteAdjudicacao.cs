/*
 * Creates a fiscal adjustment invoice for one branch from a dynamic payload and saves it step by
 * step. The branch record, its address lookup and its fiscal series supply the issuer data and the
 * next invoice number. The invoice is saved first, and then the series is moved forward. One item
 * is saved next, followed by at most one tax row chosen by tax regime. Transmission is optional,
 * and the invoice is read again through a new context before it is returned.
 */
using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// Builds and saves an ICMS credit-adjudication adjustment invoice for the branch in
        /// dadosContribuinte.loc_id. Each repository gets its own MelbeTroContext, so every Commit
        /// stands alone: a failure partway leaves the earlier rows saved.
        /// </summary>
        public NotaFiscal SalvarNotaAjusteAdjudicacao(dynamic notaFiscal)
        {
            NotaFiscalRepository rpsNF = new NotaFiscalRepository(new MelbeTroContext());

            var codigoLocal = (long)notaFiscal.dadosContribuinte.loc_id;
            LocalConfigNFe conL = new LocalConfigNFeRepository(new MelbeTroContext()).Buscar(cn => cn.loc_id == codigoLocal);

            string strCEP = "";
            string cnpj = "", razao = "", logradouro = "", complemento = "", bairro = "", numeroestabelecimento = "", UF = "", municipio = "";
            string telefone = "";
            Email eMail = new Email("");
            InscricaoEstadual ie;
            // ambiente is never assigned, so the invoice always receives null in this position.
            long? ambiente = null;
            string inscritomunicipio = "";
            string inscritomunicipioSUFRAMA = "";
            LogradouroCidadeAppService logApp = new LogradouroCidadeAppService(null);
            LocalRepository rpsLoc = new LocalRepository(new MelbeTroContext());
            var codigoLOC = (long)notaFiscal.dadosContribuinte.loc_id;
            // Issuer name, CNPJ, number, complement, phone, e-mail and state registration all come
            // from this branch row.
            Local locFilial = rpsLoc.BuscarPorId(codigoLOC);

            cnpj = locFilial.loc_cnpj.Numero;
            razao = locFilial.loc_descricao;
            numeroestabelecimento = locFilial.loc_numeroestabelecimento;
            complemento = locFilial.loc_complemento;
            telefone = locFilial.loc_telefone;
            eMail = locFilial.loc_email;
            ie = locFilial.loc_inscricaoestadual;

            // Street, district, city, state, postal code and country are resolved from the
            // branch's lcd_id.
            LogradouroCidadeDTO logcid = logApp.BuscarLogradouroCidade(locFilial.lcd_id, 0);

            logradouro = logcid.log_logradouro;
            bairro = logcid.bai_nome;
            municipio = logcid.cid_descricao;
            int cidcodmunicipio = (int)logcid.cid_ibge;
            UF = logcid.est_sigla;
            strCEP = logcid.cep_cep;
            string pais = logcid.pse_nome;
            // The BACEN country code is stored as text, so "1058" parses to 1058, and a
            // non-numeric value throws FormatException.
            int paiscod = int.Parse(logcid.pse_codigobacen);

            NotaFiscal nf = null;

            CEP idCEP = new CEP(strCEP);

            long codigoLocala = (long)notaFiscal.dadosContribuinte.loc_id;
            SerieFiscalRepository rpsSF = new SerieFiscalRepository(new MelbeTroContext());
            SerieFiscal serie = rpsSF.Buscar(se => se.loc_id == codigoLocala);
            // The number comes from the series found by branch, so a last emitted number of 41
            // gives 42. The ser_id and ser_numero passed below come from the payload instead.
            long ntfNumero = (long)serie.ser_ultimonumemitido + 1;

            // Fixed choices here mark the invoice as an inbound adjustment for an internal
            // operation, with no freight and a debit/credit note type.
            nf = new NotaFiscal(
                    (long)notaFiscal.dadosContribuinte.loc_id,
                    ambiente,
                    null,
                    null,
                    (long)notaFiscal.serieFiscal.ser_id,
                    (TipoAmbiente)conL.lcn_ambienteemissao,
                    0,
                    (DateTime)notaFiscal.ntf_dataemissao,
                    DateTime.Today,
                    DateTime.Today,
                    TipoNFe.tnEntrada,
                    ntfNumero,
                    "", IdentificadorDestino.OperacaoInterna, (TipoEmissao)conL.lcn_tipoemissao,
                    cnpj,
                    null,
                    razao,
                    logradouro,
                    numeroestabelecimento,
                    complemento,
                    bairro,
                    cidcodmunicipio,
                    municipio,
                    UF,
                    idCEP,
                    paiscod,
                    pais,
                    telefone,
                    ie,
                    inscritomunicipio,
                    inscritomunicipioSUFRAMA,
                    eMail,
                    ModalidadeFrete.SemOcorrenciaTransporte,
                    (string)notaFiscal.ntf_infadicionalfisco,
                    (string)notaFiscal.informacao,
                    (int)notaFiscal.serieFiscal.ser_numero,
                    serie.mdf_id,
                    FinalidadeNfe.NFeAjuste,
                    (string)notaFiscal.ntf_protocolonfe,
                    TipoNota.DebitoCredito,
                    (int?)notaFiscal.operacaocredito.odc_id,
                    null,
                    null,
                    null,
                    false,
                    true,
                    null,
                    null,
                    null,
                    0,
                    ConsumidorFinal.cfConsumidorFinal
                );

            // Commit assigns ntf_id, which the item row needs.
            rpsNF.Inserir(nf);
            rpsNF.Commit();
            long notaid = nf.ntf_id;

            //INCREMENTAR NÚMERO SÉRIE FISCAL
            serie.SetSer_UltimoNumEmitido(ntfNumero);
            // The series advances only after the invoice is stored. If this commit fails, the
            // invoice stays saved while the series keeps the old number, so the next call computes
            // the same number.
            rpsSF.Editar(serie);
            rpsSF.Commit();

            //INSERIR ITENS
            List<NotaFiscalItem> lstItens = new List<NotaFiscalItem>();
            // The invoice is reloaded so it can be passed to emission later.
            nf = rpsNF.BuscarPorId(nf.ntf_id);

            NCM ncm = new NCM("00000000");
            // Convert.ToString accepts cfo_cfop whether the payload holds it as a number or as
            // text.
            CFOP cfop = new CFOP((string)Convert.ToString(notaFiscal.operacaocredito.cfo_cfop));
            NotaFiscalItem it = new NotaFiscalItem(
                    notaid,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    1,
                    null,
                    ncm,
                    null,
                    cfop,
                    "UN",
                    1,
                    0,
                    0,
                    0,
                    0,
                    0,
                    false,
                    null,
                    0,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    0,
                    0,
                    "",
                    null,
                    null
                );

            // Each item gets its own context and commit, and nfi_id is read from it for the tax
            // rows.
            NotaFiscalItemRepository rpsIt = new NotaFiscalItemRepository(new MelbeTroContext());
            rpsIt.Inserir(it);
            rpsIt.Commit();
            lstItens.Add(it);

            //verifica necessidade de criar as informações complementares de IMPOSTOS denfe Item
            //ICMS 
            if ((int)notaFiscal.dadosContribuinte.emp_regimetributario == 3)
            {
                NfItemIcms itIcms = new NfItemIcms(it.nfi_id, OrigemMercadoria.Nacional, "90", null,
                    (decimal?)notaFiscal.valorBaseIcmsDev, 0, (decimal?)notaFiscal.valorIcmsDev, null,
                    0, 0, 0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0, null, null);


                MelbeTro.Data.Repositories.NfItemIcmsRepository rpsNfItIcms = new MelbeTro.Data.Repositories.NfItemIcmsRepository(new MelbeTroContext());
                rpsNfItIcms.Inserir(itIcms);
                rpsNfItIcms.Commit();
            }
            else if (notaFiscal.operacao.odc_tipoImposto == 1)
            {
                // The Simples row uses CSOSN "900" and carries the debit/credit value with the
                // same ICMS base and value.
                NfItemIcmsSimples itIcmsSimples = new NfItemIcmsSimples(it.nfi_id, OrigemMercadoria.Nacional, "900", 0,
                    (decimal?)notaFiscal.valorDebitoCredito, ModalidadeBaseCalculoST.MargemValorAgregado, 0, 0, 0, 0, 0,
                    0, 0, ModalidadeBaseCalculo.ValorOperacao, (decimal?)notaFiscal.valorBaseIcmsDev, 0, 0, (decimal?)notaFiscal.valorIcmsDev,
                    null, null);

                MelbeTro.Data.Repositories.NfItemIcmsSimplesRepository rpsNfItIcmsSimples = new MelbeTro.Data.Repositories.NfItemIcmsSimplesRepository(new MelbeTroContext());
                rpsNfItIcmsSimples.Inserir(itIcmsSimples);
                rpsNfItIcmsSimples.Commit();
            }

            //EMITIR DÉBITOCRÉDITO
            if (notaFiscal.emitirNfe == true)
            {
                NfeAppService App = new NfeAppService(null);
                App.EmitirNotaDebitoCredito(nf, it);
            }

            // A new context avoids returning entities cached by the first context, so the result
            // reflects what every commit above stored.
            rpsNF = new NotaFiscalRepository(new MelbeTroContext());
            nf = rpsNF.BuscarPorId(nf.ntf_id);


            return nf;
        }
    }
}
