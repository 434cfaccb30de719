/*
 * Registers the add-on's services with the container, binding options from the "Talvoria"
 * configuration section and adding the importer, lookup, mapper and downloader as transient and
 * the config service once per request. It adds the add-on to the protected module list and defines
 * the role policy that the menu item and the controller both name by the same string.
 */
using EPiServer.Shell.Modules;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Talvoria.Optimizely.CMS.Configuration;
using Talvoria.Optimizely.CMS.Plugin.Services;

namespace Talvoria.Optimizely.CMS;

public static class TalvoriaServiceCollectionExtensions
{
  public static IServiceCollection AddTalvoria(this IServiceCollection services, IConfiguration configuration)
  {
    services.Configure<TalvoriaOptions>(configuration.GetSection("Talvoria"));
    services.AddTransient<ITalvoriaPageImporter, TalvoriaPageImporter>();
    services.AddTransient<ITalvoriaFindContentService, TalvoriaFindContentService>();
    services.AddTransient<ITalvoriaLanguageMapper, TalvoriaLanguageMapper>();
    services.AddTransient<TalvoriaResourceDownloader>();
    services.AddScoped<IConfigService, ConfigService>();
    services.Configure<ProtectedModuleOptions>(pm =>
    {
      // The name check stops a second AddTalvoria call, or an earlier registration of the module,
      // from adding a duplicate entry.
      if (!pm.Items.Any(i => i.Name.Equals("Talvoria.Optimizely.CMS", StringComparison.OrdinalIgnoreCase)))
      {
        pm.Items.Add(new ModuleDetails { Name = "Talvoria.Optimizely.CMS" });
      }
    });
    // RequireRole with a list is met when the user holds any one of these roles.
    var allowedRoles = new List<string> { "CmsEditors", "CmsAdmins", "Administrator", "WebAdmins" };
    services.AddAuthorization(authorizationOptions =>
    {
      authorizationOptions.AddPolicy(
        "Talvoria.Optimizely.CMS.Plugin:Security:Policy",
        policy => { policy.RequireRole(allowedRoles); });
    });
    return services;
  }
}
