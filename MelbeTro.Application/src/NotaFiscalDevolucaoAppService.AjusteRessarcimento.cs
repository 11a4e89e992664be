/*
 * Builds and stores an ICMS ST reimbursement adjustment invoice from a dynamic payload, and can
 * also emit it. Recipient data comes from the payload and from the person's main address, phone
 * and email records, and the street and city come from LogradouroCidadeAppService. The next number
 * is taken from the location's fiscal series. The invoice is inserted and the series is advanced.
 * Then one item is inserted, followed by an ICMS record whose kind depends on the tax regime. Each
 * repository is created on its own new MelbeTroContext and committed separately, so the steps run
 * in a fixed order, and each later step needs the keys saved by the earlier ones.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using System.Web;
using System.Net.Mail;
using MelbeTro.Domain.DTO;
using System.Security.Cryptography.X509Certificates;
using MelbeTro.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : Domain.Interfaces.Application.INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// The payload is bound at runtime, so a missing member such as dadosContribuinte.loc_id,
        /// operacaodebito.cfo_cfop or serieFiscal.ser_id throws during binding rather than at
        /// compile time. The method returns the invoice as read back from a fresh context after all
        /// inserts and the optional emission.
        /// </summary>
        public Domain.Entities.NotaFiscal SalvarNotaAjusteRessarcimento(dynamic notaFiscal)
        {
        #region Variaveis

            // This value is later cast to IdentificadorDestino: 1 when the recipient is in the
            // contributor's state, 2 otherwise.
            Int32 indiceIcms = 1;
            NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());
            long localRetriado = (long)notaFiscal.dadosContribuinte.loc_id;
            // The location configuration supplies the environment and emission type passed to the
            // invoice constructor, and it is used there without a null check.
            var localConfig = new LocalConfigNFeRepository(new MelbeTroContext()).Buscar(cn => cn.loc_id == localRetriado);
            long ntf_id;
            string lctoNfe = "";
            string cnpj;
            string devolucaoNotaEntrada;
            string nomeDest;
            string logradouroDest;
            string numeroDest;
            string complementoDest;
            int ibgeDest;
            string bairroDest;
            string cidadeDest;
            string ufDest;
            string cepDest;
            string telefoneDest = "";
            // If the person has no main email, the invoice gets Email("").
            Domain.ValueObjects.Email emailDest = new Domain.ValueObjects.Email("");
            string transportadoraDest;
            int bacenPais;
            string inscricaoSuframaDest = "";
            string inscricaoMunicipalDest = "";

            Domain.ValueObjects.InscricaoEstadual ieDest;

            Domain.Entities.NotaFiscal notaFiscalSaida = null;
            Domain.ValueObjects.CEP cepDestinatario;
            SerieFiscalRepository serieFiscalRepository;
            SerieFiscal serieFiscalEntity;
            long codigoNotaFiscalSaida;

            LogradouroCidadeAppService logradourosCidadesService = new LogradouroCidadeAppService(null);
            #endregion

            // The person id read here filters every address, phone and email lookup below.
            long? pesId = (long?)notaFiscal.dadosDestinatario.pes_id.pes_id;
            cnpj = notaFiscal.dadosDestinatario.pes_id.pej_cnpj;
            nomeDest = (string)notaFiscal.dadosDestinatario.pes_id.pes_nome;
            inscricaoSuframaDest = (string)notaFiscal.dadosDestinatario.ntf_inscsuframadest;
            inscricaoMunicipalDest = (string)notaFiscal.dadosDestinatario.ntf_inscmunicipaldest;

            // Only the main address is searched, and its fields are read without a null check, so
            // a person with no main address fails with a NullReferenceException.
            var pessoaEnderecoDest = new PessoaEnderecoRepository(new MelbeTroContext()).Buscar(p => p.pes_id == pesId && p.pee_enderecoprincipal == true);

            numeroDest = pessoaEnderecoDest.pee_numero;
            complementoDest = pessoaEnderecoDest.pee_complemento;

            // The phone is optional: telefoneDest stays empty when no main phone is found.
            var pessoaEnderecoBuscar = new PessoaTelefoneRepository(new MelbeTroContext()).Buscar(pt => pt.pes_id == pesId && pt.psc_principal == true);
            if(pessoaEnderecoBuscar != null)
            {
                telefoneDest = pessoaEnderecoBuscar.psc_numero;
            }
            var pessoaEmailBuscar = new PessoaEmailRepository(new MelbeTroContext()).Buscar(e => e.pes_id == pesId && e.pem_emailprincipal == true);
            if(pessoaEmailBuscar != null)
            {
                emailDest = pessoaEmailBuscar.pem_email;
            }

            // Street, district, city, IBGE code, state, CEP and country all come from the
            // address's lcd_id, with 0 as the second argument.
            var dadosLogradouroDest = logradourosCidadesService.BuscarLogradouroCidade(pessoaEnderecoDest.lcd_id, 0);
            logradouroDest = dadosLogradouroDest.log_logradouro;
            bairroDest = dadosLogradouroDest.bai_nome;
            cidadeDest = dadosLogradouroDest.cid_descricao;
            ibgeDest = (int)dadosLogradouroDest.cid_ibge;
            ufDest = dadosLogradouroDest.est_sigla;
            cepDest = dadosLogradouroDest.cep_cep;
            transportadoraDest = dadosLogradouroDest.pse_nome;
            // Int32.Parse throws a FormatException if the country code is not numeric, and an
            // ArgumentNullException if it is null.
            bacenPais = Int32.Parse(dadosLogradouroDest.pse_codigobacen);
            // Example: with the recipient in "MG" and the contributor in "SP", indiceIcms becomes
            // 2; with both in "SP", it stays 1.
            if (ufDest != (string)notaFiscal.dadosContribuinte.est_sigla)
            {
                indiceIcms = 2;
            }
            else
            {
                indiceIcms = 1;
            }

            #region Operação Devolução e Complemento

            // A null or empty state registration becomes InscricaoEstadual("", ""). Otherwise the
            // registration is built with the recipient's state.
            if ((string)notaFiscal.dadosDestinatario.pes_id.pej_inscricaoestadual == "" || (string)notaFiscal.dadosDestinatario.pes_id.pej_inscricaoestadual == null)
            {
                ieDest = new InscricaoEstadual("", "");
            }
            else
            {
                ieDest = new InscricaoEstadual((string)notaFiscal.dadosDestinatario.pes_id.pej_inscricaoestadual, ufDest);
            }

            #endregion

            notaFiscalSaida = null;

            cepDestinatario = new CEP(cepDest);

            localRetriado = (long)notaFiscal.dadosContribuinte.loc_id;
            serieFiscalRepository = new SerieFiscalRepository(new MelbeTroContext());
            serieFiscalEntity = serieFiscalRepository.Buscar(se => se.loc_id == localRetriado);
            // The new number is the series' last issued number plus one, for example 1500 becomes
            // 1501. Calling .Value throws an InvalidOperationException when no number has been
            // issued yet, and the series is searched only by loc_id.
            codigoNotaFiscalSaida = serieFiscalEntity.ser_ultimonumemitido.Value + 1;

            devolucaoNotaEntrada = "Nota Fiscal de Ressarcimento de ICMS ST ref.Nota Fiscal nro.: " + codigoNotaFiscalSaida.ToString() + " de " + notaFiscal.ntf_dataemissao;

            // The issue date comes from the payload, and the two other dates are today. The
            // invoice is set up as an outgoing debit/credit adjustment with no freight, and its
            // destination identifier comes from indiceIcms.
            notaFiscalSaida = new Domain.Entities.NotaFiscal((long)notaFiscal.dadosContribuinte.loc_id,
               pesId,
               null,
               null,
               (long)notaFiscal.serieFiscal.ser_id,
               (TipoAmbiente)localConfig.lcn_ambienteemissao,
               0,
               (DateTime)notaFiscal.ntf_dataemissao,
               DateTime.Today,
               DateTime.Today,
               TipoNFe.tnSaida,
               codigoNotaFiscalSaida,
               lctoNfe,
               (IdentificadorDestino)indiceIcms,
               (TipoEmissao)localConfig.lcn_tipoemissao,
               cnpj,
               null,
               nomeDest,
               logradouroDest,
               numeroDest,
               complementoDest,
               bairroDest,
               ibgeDest,
               cidadeDest,
               ufDest,
               cepDestinatario,
               bacenPais,
               transportadoraDest,
               telefoneDest,
               ieDest,
               inscricaoSuframaDest,
               inscricaoMunicipalDest,
               emailDest,
               ModalidadeFrete.SemOcorrenciaTransporte,
               (string)notaFiscal.ntf_infadicionalfisco,
               (string)notaFiscal.informacao,
               (int)notaFiscal.serieFiscal.ser_numero,
               serieFiscalEntity.mdf_id,
               FinalidadeNfe.NFeAjuste,
               (string)notaFiscal.ntf_protocolonfe,
               TipoNota.DebitoCredito,
               (int?)notaFiscal.operacaodebito.odc_id,
               null,
               null,
               null,
               false,
               true,
               null,
               null,
               null,
               IndicadorPresenca.NaoAplica,
               ConsumidorFinal.cfConsumidorFinal);
            // The invoice is committed before anything else, so ntf_id holds the stored key that
            // the item must reference.
            notaFiscalRepository.Inserir(notaFiscalSaida);
            notaFiscalRepository.Commit();
            ntf_id = notaFiscalSaida.ntf_id;

            // The series is advanced only after the invoice is saved, so a failed insert leaves
            // the last issued number unchanged.
            serieFiscalEntity.SetSer_UltimoNumEmitido(codigoNotaFiscalSaida);
            serieFiscalRepository.Editar(serieFiscalEntity);
            serieFiscalRepository.Commit();

            #region ItemPreFatura
            List<NotaFiscalItem> notaFiscalItens = new List<NotaFiscalItem>();
            // The saved invoice is reloaded by id, and this is the instance later passed to
            // emission.
            notaFiscalSaida = notaFiscalRepository.BuscarPorId(notaFiscalSaida.ntf_id);

            NCM ncm = new NCM("00000000");
            // The item's CFOP is the one from the debit/credit operation in the payload, converted
            // to a string.
            CFOP cfop = new CFOP((string)Convert.ToString(notaFiscal.operacaodebito.cfo_cfop));

            // The invoice gets a single item for quantity 1 "UN" with zero amounts. The adjustment
            // values live only in the ICMS record created below.
            NotaFiscalItem notaFiscalItemPreFatura = new NotaFiscalItem(ntf_id,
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
                null);

            // The item is committed before the ICMS record is built because that record is keyed
            // by the item's nfi_id.
            NotaFiscalItemRepository notaFiscalItemRepository = new NotaFiscalItemRepository(new MelbeTroContext());
            notaFiscalItemRepository.Inserir(notaFiscalItemPreFatura);
            notaFiscalItemRepository.Commit();

            notaFiscalItens.Add(notaFiscalItemPreFatura);

            #endregion

            // A regime value of 3 produces a normal ICMS record with CST "90". Any other value
            // produces a Simples record with CSOSN "900".
            if((int)notaFiscal.dadosContribuinte.emp_regimetributario == 3)
            {

                // Only the ST base and ST value are filled, from valorBaseIcmsStDev and
                // valorIcmsStDev, and every other amount is zero or null.
                var nfItemIcms = new NfItemIcms(notaFiscalItemPreFatura.nfi_id,
                    OrigemMercadoria.Nacional,
                    "90",
                    null,
                    0,
                    0,
                    0,
                    null,
                    0,
                    0,
                    (decimal?)notaFiscal.valorBaseIcmsStDev,
                    0,
                    (decimal?)notaFiscal.valorIcmsStDev,
                    0,
                    0,
                    null,
                    0,
                    0,
                    0,
                    0,
                    0,
                    null,
                    null);

                var nfItemIcmsRepository = new NfItemIcmsRepository(new MelbeTroContext());
                nfItemIcmsRepository.Inserir(nfItemIcms);
                nfItemIcmsRepository.Commit();
            }
            else
            {

                // Besides the same ST base and value, the Simples record also carries
                // valorDebitoCredito, with fixed base-calculation modalities.
                var nfItemIcmsSimples = new NfItemIcmsSimples(notaFiscalItemPreFatura.nfi_id,
                OrigemMercadoria.Nacional,
                "900",
                0,
                (decimal?)notaFiscal.valorDebitoCredito,
                ModalidadeBaseCalculoST.MargemValorAgregado,
                0,
                0,
                0,
                0,
                0,
                0,
                0,
                ModalidadeBaseCalculo.ValorOperacao,
                (decimal?)notaFiscal.valorBaseIcmsStDev,
                0,
                0,
                (decimal?)notaFiscal.valorIcmsStDev,
                null,
                null
                );
                var nfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(new MelbeTroContext());
                nfItemIcmsSimplesRepository.Inserir(nfItemIcmsSimples);
                nfItemIcmsSimplesRepository.Commit();
            }

            #region Emissão NFE

            // The dynamic comparison emits only when emitirNfe is exactly true. A false or null
            // value skips emission, and the invoice stays stored.
            if (notaFiscal.emitirNfe == true)
            {

                NfeAppService nfeAppService = new NfeAppService(null);
                // Emission receives the invoice reloaded earlier and the in-memory item, not a
                // fresh read of either.
                nfeAppService.EmitirNotaDebitoCredito(notaFiscalSaida, notaFiscalItemPreFatura);

            }

            #endregion

            // A new repository on a new context reads the invoice again, so the caller gets the
            // stored state after emission instead of the earlier instance.
            notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());
            notaFiscalSaida = notaFiscalRepository.BuscarPorId(notaFiscalSaida.ntf_id);
            return notaFiscalSaida;
        }
    }
}
