using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        private MelbeTroContext _contexto;

        /// <summary>
        /// When no context is passed, the service creates and keeps its own MelbeTroContext, so
        /// callers sharing a unit of work must pass theirs in.
        /// </summary>
        public NotaFiscalEntradaAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public NotaFiscalDTO CarregarNfe(string chaveNfe, long codigoLocal)
        {
            var repo = new MongoDbRepository<XmlNfe>();

            // If no document matches the key, xmlNfe is null and a not-found exception is thrown.
            var xmlNfe = repo.BuscarPor(x => x.chaveNfe == chaveNfe).DefaultIfEmpty(null).FirstOrDefault();

            if (xmlNfe == null)
                throw new KeyNotFoundException("NF-e não encontrada para a chave " + chaveNfe + ".");

            return RetornaNfe(xmlNfe.xmlDistribuicaoNfe, codigoLocal);
        }

        public NotaFiscalEntradaDTO CarregarNfeGW(string chaveNfe, long codigoLocal)
        {
            var repo = new MongoDbRepository<XmlNfe>();

            // A missing key yields null here, and a not-found exception is then thrown.
            var xmlNfe = repo.BuscarPor(x => x.chaveNfe == chaveNfe).DefaultIfEmpty(null).FirstOrDefault();

            if (xmlNfe == null)
                throw new KeyNotFoundException("NF-e não encontrada para a chave " + chaveNfe + ".");

            return RetornaDadosNotaEntrada(xmlNfe.xmlDistribuicaoNfe, codigoLocal);
        }

        public NotaFiscalEntradaDTO ValidarXML(string notaFiscal, long codigoLocal)
        {
            // Input must be valid Base64 or FormatException is thrown; the decoded bytes are read
            // as UTF-8 XML text.
            var cert = Convert.FromBase64String(notaFiscal);
            string xmlMessage = System.Text.UTF8Encoding.UTF8.GetString(cert);

            return RetornaDadosNotaEntrada(xmlMessage, codigoLocal);
        }
    }
}
