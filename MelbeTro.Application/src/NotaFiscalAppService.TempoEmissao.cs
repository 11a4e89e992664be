/*
 * Looks up the id column for an entity name and reports how long ago an invoice was issued.
 * VerificarTempoEmissao loads the invoice by code, then branches on its model: "65" defers to
 * VerificarTempoEmissaoCupom, "55" measures elapsed time against the local clock, and any other
 * model returns an empty ExpandoObject.
 */
using System.Collections.Generic;
using System.Net.Mail;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using System.Xml.Serialization;
using MelbeTro.Domain.Entities;
using System;
using MelbeTro.Domain;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    { 
        /// <summary>
        /// Linear scan over a list rebuilt on each call; unknown names return null, and every item
        /// tax table shares "nfi_id".
        /// </summary>
        private string retornaNomeIdEntidade(string nomeEntidade)
        {
            List<Entidade> itensEntidade = new List<Entidade>();
            itensEntidade.Add(new Entidade("NotaFiscal", "ntf_id"));
            itensEntidade.Add(new Entidade("NotaFiscalItem", "nfi_id"));
            itensEntidade.Add(new Entidade("NfItemCofins", "nfi_id"));
            itensEntidade.Add(new Entidade("NfItemPis", "nfi_id"));
            itensEntidade.Add(new Entidade("NfItemIcms", "nfi_id"));
            itensEntidade.Add(new Entidade("NfItemIssqn", "nfi_id"));
            itensEntidade.Add(new Entidade("NfItemIcmsSimples", "nfi_id"));
            itensEntidade.Add(new Entidade("NotaFiscalFormaPgto", "nfp_id"));

            foreach (Entidade item in itensEntidade)
            {
                if (nomeEntidade == item.nome)
                {
                    return item.id;
                }
            }

            return null;
        }


        public dynamic VerificarTempoEmissao(long codigoNotaFiscal)
        {
            var appService = new NotaFiscalRepository(new MelbeTroContext());
            var notaFiscal = appService.BuscarPorId(codigoNotaFiscal);

            dynamic retornoTempoEmissao = new System.Dynamic.ExpandoObject();

            // Plain string equality, so ntf_modelo must be exactly "65", with no padding or
            // leading zeros.
            if (notaFiscal.ntf_modelo == Convert.ToString(65)) //NFC-e
            {
                retornoTempoEmissao = VerificarTempoEmissaoCupom(codigoNotaFiscal);
            }
            else if (notaFiscal.ntf_modelo == Convert.ToString(55)) //NFE
            {
                DateTime dataHoraAtual = DateTime.Now;
                TimeSpan tempoSpan = dataHoraAtual - notaFiscal.ntf_dataemissao;

                // Whole days converted to hours, not a day count: 3 days 5 hours elapsed gives
                // dias 72 and horas 5.
                retornoTempoEmissao.dias = (tempoSpan.Days * 24);
                retornoTempoEmissao.horas = tempoSpan.Hours; 

                // Strictly over 168 hours, ignoring minutes: 168h59m gives 168, so still false.
                retornoTempoEmissao.terminouPrazoCancelamento = ((retornoTempoEmissao.horas + retornoTempoEmissao.dias) > 168) ? true : false; //168 = 7 dias
            }

            return retornoTempoEmissao;
        }
    }
}
