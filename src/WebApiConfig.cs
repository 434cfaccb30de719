/*
 * Registers three Web API routes into the TalvoriaContentPublisher controller and sets the TLS
 * protocols for outgoing connections.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Constraints;

namespace Talvoria.Optimizely.CMS
{
    public static class WebApiConfig
    {
        public static void Register(IEndpointRouteBuilder endpoints)
        {
            // The ping route has no method constraint, so any HTTP verb on this path reaches the
            // Ping action.
            endpoints.MapControllerRoute("TalvoriaContentPublisherPing", "api/TalvoriaContentPublisher/ping", new { controller = "TalvoriaContentPublisher", action = "ping" });
            
            // The GET and POST routes share one URL, and the HttpMethodConstraint picks the action
            // by verb.
            endpoints.MapControllerRoute("TalvoriaContentPublisherGet", "api/TalvoriaContentPublisher", new
            {
                controller = "TalvoriaContentPublisher",
                action = "get"
            }, new { httpMethod = new HttpMethodRouteConstraint("GET") });

            endpoints.MapControllerRoute("TalvoriaContentPublisherPost", "api/TalvoriaContentPublisher", new
            {
                controller = "TalvoriaContentPublisher",
                action = "post"
            }, new { httpMethod = new HttpMethodRouteConstraint("POST") });
            
            // ServicePointManager is static, so this applies to every outgoing connection in the
            // app domain.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }
    }
}
