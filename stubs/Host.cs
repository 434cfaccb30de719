/*
 * Stand-in for the CMS host's start-up and sign-in: AddCmsStandIn registers the stand-in services
 * and an HTTP Basic sign-in that checks user name, password and roles from the site's "Users";
 * MapCmsShell serves the shell's menu at "/", listing as links the items of each [MenuProvider]
 * whose policy the signed-in user meets.
 */
using System.Globalization;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using EPiServer;
using EPiServer.DataAbstraction;
using EPiServer.Shell.Navigation;
using EPiServer.Shell.Profile.Internal;
using EPiServer.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace EPiServer.Cms
{
  public class CmsUser
  {
    public string Name { get; set; }
    public string Password { get; set; }
    public string[] Roles { get; set; } = [];
    public string UiCulture { get; set; }

    public static CmsUser Find(IConfiguration configuration, string name) =>
      configuration.GetSection("Users").Get<CmsUser[]>()?.FirstOrDefault(u => u.Name == name);
  }

  public class BasicSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
    UrlEncoder encoder, IConfiguration configuration) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
  {
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
      var header = Request.Headers.Authorization.ToString();
      if (!header.StartsWith("Basic ")) return Task.FromResult(AuthenticateResult.NoResult());
      var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])).Split(':', 2);
      var user = CmsUser.Find(configuration, credentials[0]);
      if (user == null || credentials.Length < 2 || user.Password != credentials[1])
        return Task.FromResult(AuthenticateResult.Fail("Wrong user name or password"));
      var claims = user.Roles.Select(r => new Claim(ClaimTypes.Role, r)).Append(new Claim(ClaimTypes.Name, user.Name));
      var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, Scheme.Name));
      return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
    }

    protected override Task HandleChallengeAsync(AuthenticationProperties properties)
    {
      Response.Headers.WWWAuthenticate = "Basic realm=\"CMS\"";
      return base.HandleChallengeAsync(properties);
    }
  }

  public static class CmsStandIn
  {
    /// <summary>
    /// Registers only the few services the add-on calls, in place of the full set that the CMS's
    /// AddCms registers.
    /// </summary>
    public static IServiceCollection AddCmsStandIn(this IServiceCollection services)
    {
      services.AddSingleton<ContentRepository>();
      services.AddSingleton<IContentRepository>(s => s.GetRequiredService<ContentRepository>());
      services.AddSingleton<IContentLoader>(s => s.GetRequiredService<ContentRepository>());
      services.AddSingleton<ILanguageBranchRepository, LanguageBranchRepository>();
      services.AddSingleton<ISiteDefinitionRepository, SiteDefinitionRepository>();
      services.AddSingleton<ICurrentUiCulture, CurrentUiCulture>();
      services.AddAuthentication("Basic").AddScheme<AuthenticationSchemeOptions, BasicSignInHandler>("Basic", null);
      return services;
    }

    public static IEndpointConventionBuilder MapCmsShell(this IEndpointRouteBuilder endpoints) =>
      endpoints.MapGet("/", async (HttpContext context, ApplicationPartManager parts, IAuthorizationService authorization,
        ICurrentUiCulture uiCulture) =>
      {
        CultureInfo.CurrentUICulture = uiCulture.Get(context.User.Identity.Name);
        var links = new StringBuilder();
        var providers = parts.ApplicationParts.OfType<AssemblyPart>().SelectMany(p => p.Types)
          .Where(t => t.IsDefined(typeof(MenuProviderAttribute), false));
        // Item paths and SortIndex are ignored: links come flat, in discovery order, whereas the
        // CMS shell sorts items by SortIndex and places them in its menu by path.
        foreach (var item in providers.SelectMany(t => ((IMenuProvider)Activator.CreateInstance(t)).GetMenuItems()))
        {
          if ((await authorization.AuthorizeAsync(context.User, item.AuthorizationPolicy)).Succeeded)
            links.Append($"<li><a href=\"{HtmlEncoder.Default.Encode(item.Url)}\">{HtmlEncoder.Default.Encode(item.Text)}</a></li>");
        }
        return Results.Content($"<!DOCTYPE html><html><body><ul>{links}</ul></body></html>", "text/html");
      }).RequireAuthorization();
  }
}
