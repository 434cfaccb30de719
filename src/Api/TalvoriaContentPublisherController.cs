/*
 * Web API controller that receives notifications. Post reads the raw JSON body, requires a hosting
 * id and finds the matching configured hosting entry. It then checks the body's signature with
 * that entry and acts on the event name. PUBLISH sends the data and hosting entry to the page
 * importer, PING only answers OK, and any other event is a bad request. Ping and Get are plain
 * reachability checks.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Talvoria.Optimizely.CMS.Configuration;
using Talvoria.Optimizely.CMS.Dto;

namespace Talvoria.Optimizely.CMS.Api
{
    public class TalvoriaContentPublisherController : TalvoriaPublisherBase
    {
        private readonly ITalvoriaPageImporter _talvoriaPageImporter;
        private readonly TalvoriaOptions _options;
        readonly ILogger _logger = LogManager.GetLogger();

        /// <summary>
        /// Web API creates a controller per request, so the importer is resolved and the
        /// configuration is loaded again for each call.
        /// </summary>
        public TalvoriaContentPublisherController()
        {
            _talvoriaPageImporter = ServiceLocator.Current.GetInstance<ITalvoriaPageImporter>();
            _options = TalvoriaOptions.LoadFromConfig();
        }
        
        [HttpGet]
        public IActionResult Ping()
        {
            
            // First throws when no hosting entry is configured.
            _logger.Debug("Talvoria options: " + _options.Hosting.First().HostingId);
            return Ok(new { message = "PING Succeeded" });
        }
        
        [HttpGet]
        public IActionResult Get()
        {
            return Ok(new { message = "GET OK" });
        }

        [HttpPost]
        public async Task<IActionResult> Post()
        {
            // The body is read once as text so that the same exact string is both deserialized and
            // passed to the signature check.
            using (var reader = new StreamReader(Request.Body, Encoding.UTF8))
            {
                var body = await reader.ReadToEndAsync();
                var data = JsonConvert.DeserializeObject<TalvoriaPublishingData>(body);

                if (string.IsNullOrEmpty(data.Hosting))
                {
                    _logger.Error("Publishing from Talvoria without Hosting ID in payload.");
                    return BadRequest("Missing Hosting in payload");
                }

                var hostingEntry = _options.FindHosting(data.Hosting);
                if (hostingEntry == null)
                {
                    _logger.Error("Missing configuration for hosting entry in CMS. Cannot find hosting for id: " + data.Hosting);
                    return BadRequest("Missing configuration for hosting entry in CMS");
                }
                
                // Verification needs the hosting entry, so it must come after the lookup. A
                // mismatch answers 401 before any content is imported.
                if (!VerifySignature(hostingEntry, body))
                    return Unauthorized();
                
                // The event comparison ignores case, so "publish" also matches.
                if (string.Equals(data.Event, "PUBLISH", StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.Debug($"TalvoriaPublisher {data.Event} - {data.Payload?.ProjectTitle} | {data.Payload?.ProjectId} | {data.Payload?.Version}");
                    
                    _talvoriaPageImporter.CreateContentFromPayload(data, hostingEntry);
                    return Ok();
                }
                
                if (string.Equals(data.Event, "PING", StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.Debug("TalvoriaPagePublisher " + data.Event);
                    return Ok();
                }

                // Any other event, including a missing one, gets a 400.
                return BadRequest();
            }
        }
    }
}
