// Stand-in for Grapevine 4 (Grapevine.Server.Attributes): marks the REST resource classes and their routes.
using System;
using Grapevine.Shared;

namespace Grapevine.Server.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RestResourceAttribute : Attribute
    {
        public string BasePath { get; set; } = "";
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RestRouteAttribute : Attribute
    {
        public HttpMethod HttpMethod { get; set; } = HttpMethod.ALL;
        public string PathInfo { get; set; } = "";
    }
}
