/*
 * Tests of NotaFiscalDevolucaoAppService on a sale seeded for company 9501. The sale is note 9501
 * (model 65, number 7, key ChaveVenda) with one item of 4 units at 10 and a discount of 4. The
 * seed also adds an NF-e series whose last number is 10, a PDV, and a CFOP correlation from 5102
 * to 1202. CorpoDoPdv builds a body that returns 3 of those units. The first test checks the note,
 * item, PIS, reference and advance that the return writes, then sees the sale's item counted as
 * returned. The second checks which notes the listing of notes to return brings back.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using SerieFiscalPdv = MelbeTro.Data.Local.Entidades.SerieFiscal;

namespace MelbeTro.Tests.Application
{
    /// <summary>
    /// A devolução que o PDV manda à rota NotaFiscalDevolucao/IncluirDevolucao: o corpo montado como o PDV o monta,
    /// serializado e lido como JSON, gravado por NotaFiscalDevolucaoAppService.IncluirDevolucao.
    /// </summary>
    [Collection("BancoDados")]
    public class DevolucaoTests
    {
        /// <summary>
        /// The sale's access key, written into notafiscal.ntf_chavenfe by the seed and sent as the
        /// referenced note's key; the test expects it back in the reference row.
        /// </summary>
        private const string ChaveVenda = "35261211222333000181650010000000071000000010";

        public DevolucaoTests()
        {
            EmpresaTeste.Criar(9501);
            EmpresaTeste.Produto(9501, 950101, "CAMISETA");
            EmpresaTeste.Pessoa(9501, 950101, "ANA SOUZA");
            // Every insert uses "on conflict do nothing", so seeding again for each test leaves
            // existing rows alone instead of failing. {0} is the current time and {1} the sale's
            // key.
            EmpresaTeste.Sql(@"
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('55', 'NF-e', true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo, ser_ultimonumemitido)
  values (9501, '55', 9501, '1', 0, 1, true, 10) on conflict do nothing;
insert into localconfignfe (lcn_id, loc_id, lcn_ambienteemissao, lcn_tipoemissao, lcn_tipoemissaonfce) values (9501, 9501, 2, 1, 1) on conflict do nothing;
insert into tributacaoicms (icm_id, emp_id, icm_descricao, icm_ativo) values (9501, 9501, 'TRIBUTADO', true) on conflict do nothing;
insert into pdv (pdv_id, loc_id, usu_id, pdv_configuracao, pdv_registro, pdv_dataregistro, pdv_ativado, pdv_nomecomputador, pdv_ipredelocal, pdv_cpu, pdv_ram, pdv_disco,
  pdv_resolucaotela, pdv_sistemaoperacional, pdv_nroprevenda, pdv_nrocondicional, pdv_nropedido, pdv_nroorcamento)
  values (9501, 9501, 9501, 1, 'REG', {0}, true, 'CAIXA1', '127.0.0.1', 'CPU', 1, 1, '1x1', 'SO', 0, 0, 0, 0) on conflict do nothing;
insert into correlacaocfop (crr_id, cfop_entrada, cfop_saida, crr_tiponota) values (9501, '1202', '5102', 2) on conflict do nothing;
insert into notafiscal (ntf_id, loc_id, pes_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_chavenfe, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest, ntf_iedest, ntf_iedest_ufestado, ntf_emaildest)
  values (9501, 9501, 950101, false, 1, 2, 1, {0}, {0}, 1, 7, {1}, 1, 1, 0, 1058, 9, 0, true, 1, 1, '65', '01001000', '', '', '') on conflict do nothing;
insert into notafiscalitem (nfi_id, ntf_id, pro_id, icm_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_valordesconto, nfi_compoevalornota)
  values (9501, 9501, 950101, 9501, 1, '61091000', '5102', 'UN', 4, 10, 4, true) on conflict do nothing;",
                    DateTime.Now, ChaveVenda);
        }

        /// <summary>The body of NotaFiscalDevolucaoAppService.IncluirDevolucao in the PDV, returning 3 of the 4 units sold.</summary>
        private static dynamic CorpoDoPdv()
        {
            // ExpandoObject gives the body the same property names the PDV's object has, so
            // serializing it yields the same JSON, nulls included.
            dynamic corpo = new ExpandoObject();
            dynamic vendedor = new ExpandoObject();
            vendedor.ven_id = null;
            corpo.vendedor = vendedor;
            corpo.pop_id = null;
            corpo.ntf_chavenfe = "";
            // Number 11 is one past the series' last number, 10; the test expects the note saved
            // as 11 and the series left at 11.
            corpo.ntf_numero = 11L;
            corpo.ntf_modalidadefrete = 9;
            corpo.serieFiscal = new SerieFiscalPdv { ser_id = 9501, loc_id = 9501, mdf_id = "55", ser_numero = 1, ser_serie = "1", ser_ultimonumemitido = 11 };
            corpo.ntf_protocolo = "";
            corpo.ntf_dataemissao = DateTime.Now;
            corpo.ntf_tipooperacao = 0;
            corpo.ntf_infadicionalfisco = string.Empty;
            corpo.ntf_docfiscal = true;
            // The PDV row seeded with id 9501.
            corpo.pdv_id = 9501L;

            dynamic referenciada = new ExpandoObject();
            referenciada.ntf_numero = 7L;
            referenciada.ntf_chavenfe = ChaveVenda;
            referenciada.ntf_dataemissao = DateTime.Today;
            referenciada.ntf_id = 9501L;
            // The sale being returned, referenced by number, key, date and id.
            corpo.dadosReferenciada = new List<object> { referenciada };

            dynamic destinatario = new ExpandoObject();
            destinatario.pes_fisicajuridica = 1;
            destinatario.pef_cpf = "52998224725";
            destinatario.pes_nome = "ANA SOUZA";
            destinatario.pej_inscricaoestadual = null;
            destinatario.pes_id = 950101;
            dynamic endereco = new ExpandoObject();
            endereco.enderecoDistinatario = "RUA A";
            endereco.numero = "10";
            endereco.complemento = string.Empty;
            endereco.bairro = "CENTRO";
            endereco.cidade = "SAO PAULO";
            endereco.uf = "SP";
            endereco.cid_id = null;
            endereco.cep = "01001000";
            dynamic email = new ExpandoObject();
            email.pem_email = "";
            dynamic telefone = new ExpandoObject();
            telefone.psc_numero = "";
            dynamic dadosDestinatario = new ExpandoObject();
            // The key pes_id holds the recipient object itself, as the body is built here.
            dadosDestinatario.pes_id = destinatario;
            dadosDestinatario.endereco = endereco;
            dadosDestinatario.email = email;
            dadosDestinatario.telefone = telefone;
            corpo.dadosDestinatario = dadosDestinatario;

            dynamic contribuinte = new ExpandoObject();
            contribuinte.est_sigla = "SP";
            contribuinte.loc_id = 9501;
            contribuinte.emp_regimetributario = 1;
            contribuinte.loc_tipocontribuinte = 1;
            contribuinte.emp_id = 9501;
            contribuinte.loc_percaliquotaissqn = null;
            contribuinte.loc_cep = "01001000";
            corpo.dadosContribuinte = contribuinte;

            dynamic modal = new ExpandoObject();
            // With antecipacao on, the test expects a client advance for the note's value, 27.
            modal.antecipacao = true;
            corpo.dadosModal = modal;
            // itens stays null; the returned items go in itensPdv below.
            corpo.itens = null;
            // An item of the sale as the PDV lists it for return (NotaFiscalPdvDevolucaoItemDTO), with the
            // quantity chosen in qtdeRestante.
            corpo.itensPdv = new object[]
            {
                new Dictionary<string, object>
                {
                    { "Id", 1 }, { "nfi_numeroitem", 1 }, { "pro_id", 950101 }, { "prg_id", null }, { "icm_id", 9501 }, { "pis_id", null }, { "pre_id", null },
                    { "cet_codigo", null }, { "nfi_ean", "" }, { "nfi_ncm", "61091000" }, { "nfi_extipi", null }, { "nfi_cfop", "5102" }, { "nfi_unidademedida", "UN" },
                    { "nfi_qtde", 4m }, { "qtdeDevolvida", 0m }, { "qtdeOriginal", 4m }, { "qtdeRestante", 3m }, { "nfi_valorunitario", 10m },
                    { "nfi_valordesconto", 4m }, { "nfi_valorfrete", null }, { "nfi_valorseguro", null }, { "nfi_valoroutros", null },
                    { "nfi_compoevalornota", true }, { "nfi_numeropedidocompra", null }, { "nfi_itempedidocompra", 0 }, { "nfi_fci", null },
                    { "nfi_informacaoadicional", null }, { "nis_csosn", "102" }, { "nps_cstpis", "01" }, { "nps_valorbcpis", 36m },
                    { "nps_percpis", 0.65m }, { "nps_valorpis", 0.24m }, { "nco_cstcofins", "01" }, { "nco_valorbccofins", 36m },
                    { "nco_perccofins", 3m }, { "nco_valorcofins", 1.08m }
                }
            };
            // What the PDV posts (JsonConvert) and what the API hands the AppService (the parsed body).
            return JToken.Parse(JsonConvert.SerializeObject(corpo));
        }

        [Fact]
        public void DevolucaoDoPdvEhGravadaComItensEReferenciaAVenda()
        {
            // The parsed body reaches the service as the API would hand it over.
            NotaFiscal devolucao = new NotaFiscalDevolucaoAppService().IncluirDevolucao(9501, 9501, CorpoDoPdv());

            using (var contexto = new MelbeTroContext())
            {
                var nota = contexto.Set<NotaFiscal>().Single(n => n.ntf_id == devolucao.ntf_id);
                // A return of goods is saved as an incoming note.
                Assert.Equal((int)TipoNFe.tnEntrada, nota.ntf_tipooperacao);
                Assert.Equal((int)FinalidadeNfe.DevolucaoMercadoria, nota.ntf_finalidade);
                Assert.Equal((int)TipoNota.Devolucao, nota.ntf_tiponota);
                // The number sent in the body, 11, is kept.
                Assert.Equal(11, nota.ntf_numero);
                Assert.Equal(11, contexto.Set<SerieFiscal>().Single(s => s.ser_id == 9501).ser_ultimonumemitido);

                var item = contexto.Set<NotaFiscalItem>().Single(i => i.ntf_id == nota.ntf_id);
                // Only qtdeRestante, 3, is returned, not the 4 sold.
                Assert.Equal(3m, item.nfi_qtde);
                // The sale's discount of 4 over 4 units is taken pro rata: 4 × 3 / 4 = 3.
                Assert.Equal(3m, item.nfi_valordesconto);
                // The sale's CFOP 5102 becomes 1202 through the seeded correlation row.
                Assert.Equal("1202", item.nfi_cfop.CodigoCfop);
                // The sale item's PIS CST 01 is expected as 50 on the return.
                Assert.Equal("50", contexto.Set<NfItemPis>().Single(p => p.nfi_id == item.nfi_id).nps_cstpis);

                var referencia = contexto.Set<NfeCteReferenciada>().Single(r => r.ntf_id == nota.ntf_id);
                Assert.Equal(ChaveVenda, referencia.dfr_chave);
                Assert.Equal(3, referencia.dfr_tipo);
                // 3 units × 10 = 30, minus the discount of 3, gives 27.
                Assert.Equal(27m, contexto.Set<AntecipacaoClienteFornecedor>().Single(a => a.ntf_id == nota.ntf_id).acf_valor);
            }
            // The sale's item now counts the 3 units as returned.
            Assert.Equal(3m, new NotaFiscalDevolucaoAppService().ListarItemDevolucao(9501, 9501).Single().qtdeDevolvida);
        }

        [Fact]
        public void ListaDeNotasADevolverTrazSoAsDoTipoEDocumentoPedidos()
        {
            // The sale gets ntf_finalidade 1 before the three listings are asked for.
            EmpresaTeste.Sql("update notafiscal set ntf_finalidade = 1 where ntf_id = 9501;");
            var servico = new NotaFiscalDevolucaoAppService();

            // The sale 9501 is an outgoing (1) fiscal note: asked for incoming notes or non-fiscal ones, it is not listed.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { servico.ListarDevolucao(9501, 950101, 1, true).Count(), servico.ListarDevolucao(9501, 950101, 0, true).Count(),
                servico.ListarDevolucao(9501, 950101, 1, false).Count() });
        }
    }
}
