/*
 * Stand-in for the CMS host's shell: site definitions and users' UI cultures taken from the site's
 * configuration ("Sites", "Users"), the protected module list and the menu types that add-ons
 * implement.
 */
using System.Globalization;
using EPiServer.Cms;
using Microsoft.Extensions.Configuration;

namespace EPiServer.Web
{
  public static class UIHint
  {
    public const string Textarea = "Textarea";
  }

  public class SiteDefinition
  {
    public Guid Id { get; set; }
    public string Name { get; set; }
  }

  public interface ISiteDefinitionRepository
  {
    IEnumerable<SiteDefinition> List();
  }

  public class SiteDefinitionRepository(IConfiguration configuration) : ISiteDefinitionRepository
  {
    /// <summary>
    /// Sites come only from configuration and carry just an id and a name here; the CMS keeps site
    /// definitions in its database, with host names and a start page among their settings.
    /// </summary>
    public IEnumerable<SiteDefinition> List() => configuration.GetSection("Sites").Get<SiteDefinition[]>() ?? [];
  }
}

namespace EPiServer.Shell.Profile.Internal
{
  public interface ICurrentUiCulture
  {
    CultureInfo Get(string userName);
  }

  public class CurrentUiCulture(IConfiguration configuration) : ICurrentUiCulture
  {
    public CultureInfo Get(string userName) => CmsUser.Find(configuration, userName)?.UiCulture is { } name
      ? CultureInfo.GetCultureInfo(name)
      : CultureInfo.CurrentUICulture;
  }
}

namespace EPiServer.Shell.Modules
{
  public class ModuleDetails
  {
    public string Name { get; set; }
  }

  public class ProtectedModuleOptions
  {
    public IList<ModuleDetails> Items { get; } = new List<ModuleDetails>();
  }
}

namespace EPiServer.Shell.Navigation
{
  [AttributeUsage(AttributeTargets.Class)]
  public class MenuProviderAttribute : Attribute
  {
  }

  public interface IMenuProvider
  {
    IEnumerable<MenuItem> GetMenuItems();
  }

  public class MenuItem(string text, string path)
  {
    public string Text { get; } = text;
    public string Path { get; } = path;
    public string Url { get; protected set; }
    public int SortIndex { get; set; }
    public string AuthorizationPolicy { get; set; }
  }

  public class UrlMenuItem : MenuItem
  {
    public UrlMenuItem(string text, string path, string url) : base(text, path) => Url = url;
  }
}
