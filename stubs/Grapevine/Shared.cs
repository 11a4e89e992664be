// Stand-in for Grapevine 4 (Grapevine.Shared): the enums the PDV's REST resources use, spelled as they spell them.
using System;

namespace Grapevine.Shared
{
    public enum HttpMethod
    {
        ALL,
        GET,
        POST,
        PUT,
        DELETE,
        PATCH,
        HEAD,
        OPTIONS
    }

    /// <summary>
    /// Only a handful of status codes are defined here, unlike Grapevine, whose enum covers the
    /// standard HTTP codes.
    /// </summary>
    public enum HttpStatusCode
    {
        Ok = 200,
        OK = 200,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404,
        UnprocessableEntity = 422,
        InternalServerError = 500
    }

    public enum ContentType
    {
        TEXT,
        JSON,
        HTML
    }

    public static class ContentTypeExtensions
    {
        public static string ToValue(this ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.JSON: return "application/json";
                case ContentType.HTML: return "text/html";
                default: return "text/plain";
            }
        }

        public static HttpMethod FromString(string metodo)
        {
            HttpMethod resultado;
            return Enum.TryParse(metodo, true, out resultado) ? resultado : HttpMethod.ALL;
        }
    }
}
