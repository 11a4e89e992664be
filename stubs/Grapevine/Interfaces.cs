// Stand-in for Grapevine 4 (Grapevine.Interfaces.Server): the request, response and context the PDV's REST resources read and write.
using System.Collections.Specialized;
using System.Text;
using Grapevine.Shared;

namespace Grapevine.Interfaces.Server
{
    /// <summary>
    /// Grapevine's IHttpContext also exposes its server and Locals; this stub keeps only these
    /// three members.
    /// </summary>
    public interface IHttpContext
    {
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
        bool WasRespondedTo { get; }
    }

    public interface IHttpRequest
    {
        HttpMethod HttpMethod { get; }
        string PathInfo { get; }
        NameValueCollection QueryString { get; }
        NameValueCollection Headers { get; }
        string Payload { get; }
    }

    public interface IHttpResponse
    {
        HttpStatusCode StatusCode { get; set; }
        string StatusDescription { get; set; }
        ContentType ContentType { get; set; }
        Encoding ContentEncoding { get; set; }
        bool ResponseSent { get; }
        void AppendHeader(string name, string value);
        void SendResponse(string response);
        void SendResponse(string response, bool isFilePath);
        void SendResponse(HttpStatusCode statusCode, string response = null);
    }
}
