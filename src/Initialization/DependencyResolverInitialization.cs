/*
 * EPiServer initialization module that registers the add-on's importer, content-finding,
 * language-mapping and downloader services. At startup it also attaches the Web API routes.
 */
using System.Web.Http;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;

namespace Talvoria.Optimizely.CMS.Initialization
{
    [InitializableModule]
    public class DependencyResolverInitialization : IConfigurableModule, IInitializableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // Services are added in the ConfigurationComplete callback rather than directly. Each
            // one is transient, so every resolve creates a new instance.
            context.ConfigurationComplete += (o, e) =>
            {
                context.Services
                    .AddTransient<ITalvoriaPageImporter, TalvoriaPageImporter>()
                    .AddTransient<ITalvoriaFindContentService, TalvoriaFindContentService>()
                    .AddTransient<ITalvoriaLanguageMapper, TalvoriaLanguageMapper>()
                    .AddTransient<TalvoriaResourceDownloader>();
                
            };
        }

        public void Initialize(InitializationEngine context)
        {
            // GlobalConfiguration.Configure runs WebApiConfig.Register against the global Web API
            // configuration and then completes that configuration.
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        public void Uninitialize(InitializationEngine context)
        {
        }
        
        public void Preload(string[] parameters)
        {
            
        }
    }
}
