/*
 * Declares two overloads for sending an HTTP message to a bank URL and getting the response back
 * as a string.
 */
using MelbeTro.Domain.Entities.Cobranca;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    public interface IServHttpBancoBase
    {
        Task<string> TransmitirMensagemBanco(HttpContent content, HttpMethod method, Uri url, Dictionary<string, string> headers = null);
        /// <summary>
        /// Differs from the overload above only in taking a TokenResponse where that one takes an
        /// optional header dictionary.
        /// </summary>
        Task<string> TransmitirMensagemBanco(HttpContent content, HttpMethod method, Uri url, TokenResponse token);
    }

}
