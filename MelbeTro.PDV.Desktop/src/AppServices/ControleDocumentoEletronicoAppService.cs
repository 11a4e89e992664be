/*
 * Emits an NFC-e for a receipt paid with certain payment types and stores the tax authority's
 * reply as a control record. It then copies that record's status, the PDV series, the document
 * number and the record link onto the receipt.
 * EmitirDocumentoFiscalReferenteMeioPagamentoIntegrado calls DocumentoFiscalNfce, builds a DTO
 * from the reply, saves it through Incluir and then edits the receipt through ReciboAppService.
 * BuscaPagamento reads these same control records by Id.
 */
using System.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.PDV.Desktop.Enums;
using Newtonsoft.Json;
using System;
using System.IO;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ControleDocumentoEletronicoAppService
    {

        /// <summary>
        /// BuscaPagamento and Incluir both go through this repository, and each service instance
        /// opens its own BancoDados for it.
        /// </summary>
        private RepositorioBase<ControleDocumentoEletronico> _repositorioCtrl = new RepositorioBase<ControleDocumentoEletronico>(new BancoDados());


        /// <summary>
        /// Returns the electronic-document control record with this primary key, not a payment
        /// entity.
        /// </summary>
        public ControleDocumentoEletronico BuscaPagamento(long Id)
        {
            return this._repositorioCtrl.BuscarPorId(Id);
        }

        /// <summary>
        /// Returns null when type 17 has no integration type, when the type is not 20, 17, 3 or 4,
        /// when emission throws, or when the reply is null or has cStat 0. Otherwise it returns the
        /// saved record after updating recibo.
        /// </summary>
        public ControleDocumentoEletronico EmitirDocumentoFiscalReferenteMeioPagamentoIntegrado(Data.Local.Entidades.FormaPagamento formapgto, IntegraPagto integraPagto, int? IdCliente, Data.Local.Entidades.Recibo recibo, ItemFinanceiro itemFinanceiro = ItemFinanceiro.PagamentoCrediario, bool imprimirComprovante = true)
        {
            // This repository is only used to read the PDV row whose series id is copied onto the
            // receipt.
            var _repo = new RepositorioBase<MelbeTro.Data.Local.Entidades.Pdv>(new BancoDados());

            ControleDocumentoEletronico registro = null;
            //Emite o NFC-e somente para as formas Cartão, Cartão Integrado e Fidelidade
            if (formapgto.fpg_tipopagamento == 17 && !formapgto.fpg_tipointegracao.HasValue) { return registro; }
            Domain.Entities.NFe.Servicos.Autorizacao.retEnviNFe retorno = null;

            if (formapgto.fpg_tipopagamento == 20 || formapgto.fpg_tipopagamento == 17 || formapgto.fpg_tipopagamento == 3 || formapgto.fpg_tipopagamento == 4)
            {
                var doc = new DocumentoFiscalNfce();
                try
                {


                  // The integer payment type is cast straight to the domain enum, so the local
                  // codes must match the enum's values.
                  retorno = doc.EmitirRecebimentoNFCeMeioPagamentoIntegrado(
                        (Domain.Enuns.FormaPagamento) formapgto.fpg_tipopagamento, IdCliente, integraPagto, itemFinanceiro,imprimirComprovante:imprimirComprovante);

                }
                catch (Exception x)
                {
                    // If emission throws, this appends the exception details to retorno.txt
                    // in the application folder and emission continues with no record.
                    var json = x.ToString();
                    var incluir = new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() +"retorno.txt", FileMode.Append);
                    var escrever = new StreamWriter(incluir);
                    escrever.WriteLine(json);
                    escrever.Flush();
                    escrever.Close();
                    incluir.Close();
                }

                // A reply with cStat 0 is treated like no reply, so no record is created.
                if (retorno != null && retorno.cStat != 0)
                {
                    registro = new ControleDocumentoEletronico();
                    var appService = new ControleDocumentoEletronicoAppService();
                    var document1 = new ControleDocEletronicoManutencaoDTO();
                    // When a protocol entry exists, the first entry's key, protocol, status and
                    // reason are stored. Otherwise the batch-level cStat and xMotivo are kept with
                    // an empty key and protocol.
                    if (retorno.protNFe != null && retorno.protNFe.Count > 0)
                    {
                        document1.cde_chaveacesso = retorno.protNFe.First().infProt.chNFe;
                        document1.cde_protocolo = retorno.protNFe.First().infProt.nProt;
                        document1.cde_cstat = retorno.protNFe.First().infProt.cStat;
                        document1.cde_xmotivo = retorno.protNFe.First().infProt.xMotivo;

              }
              else
              {
                        document1.cde_chaveacesso = "";
                        document1.cde_protocolo = "";
                        document1.cde_cstat = retorno.cStat;
                        document1.cde_xmotivo = retorno.xMotivo;

              }
              // The saving is done by a fresh service instance, and the registro.Id read later
              // comes from this insert.
              registro = appService.Incluir(document1);

          }

          if (registro != null)
          {
              var servico = new ReciboAppService();

              // For example, cStat 100 maps to Autorizado, 101 to Cancelado and 302 to
              // EmDigitacao, while any unlisted code such as 999 maps to Rejeitado.
              switch (registro.cde_cstat)
              {
                  case 100:
                  case 120:
                  case 150:
                      {
                          recibo.rec_statusdoceletronico = (int)StatusDocEletronicoEnum.Autorizado;
                          break;
                      }
                  case 101:
                      {
                          recibo.rec_statusdoceletronico = (int)StatusDocEletronicoEnum.Cancelado;
                          break;
                      }
                  case 110:
                  case 302:
                      {
                          recibo.rec_statusdoceletronico = (int)StatusDocEletronicoEnum.EmDigitacao;
                          break;
                      }
                  default:
                      {
                          recibo.rec_statusdoceletronico = (int)StatusDocEletronicoEnum.Rejeitado;
                          break;
                      }
              }

              // First() throws if the PDV table has no rows.
              var pdv = _repo.ListarTodos().First();
              recibo.ser_id = pdv.ser_id;

              // The receipt number is overwritten only when an access key came back, so a reply
              // without a protocol keeps the current rec_numero.
              if (!string.IsNullOrEmpty(registro.cde_chaveacesso))
              {
                  recibo.rec_numero = NFeHelper.RetornaNumeroDocFiscalChaveAcesso(registro.cde_chaveacesso);
              }


              recibo.ControleDocEletronicoId = registro.Id;

              // Saves the status, series, number and link in a single edit.
              servico.Editar(recibo);

          }


      }

      return registro;
  }

  /// <summary>
  /// Copies the four reply fields into a new entity and inserts it. The caller reads Id from this
  /// same returned instance after the insert.
  /// </summary>
  public ControleDocumentoEletronico Incluir(ControleDocEletronicoManutencaoDTO dados)
  {

      ControleDocumentoEletronico registro = new ControleDocumentoEletronico
      {

          cde_chaveacesso = dados.cde_chaveacesso,
          cde_protocolo = dados.cde_protocolo,
          cde_cstat = dados.cde_cstat,
          cde_xmotivo = dados.cde_xmotivo
      };

      this._repositorioCtrl.Incluir(registro);

      return registro;
  }

}
}
