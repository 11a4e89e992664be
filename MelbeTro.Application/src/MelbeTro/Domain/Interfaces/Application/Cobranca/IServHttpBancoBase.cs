/*
 * Internal contract for sending an HTTP message to a bank and getting the response body as text.
 * The message carries either an OAuth token or explicit headers.
 */
using MelbeTro.Domain.Entities.Cobranca;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    internal interface IServHttpBancoBase
    {
        Task<string> TransmitirMensagemBanco(HttpContent content,
         HttpMethod method,
         Uri url, TokenResponse token);
        Task<string> TransmitirMensagemBanco(HttpContent content,
         HttpMethod method,
         Uri url, Dictionary<string, string> headers = null);
    }
}
