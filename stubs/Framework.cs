/*
 * Stand-in for the CMS host's service locator, logging and localization: the locator hands out the
 * site's services, the logger writes to the console, and LocalizationService reads the language
 * XML files (lang/*.xml beside the program) by culture and slash-separated key path.
 */
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.ServiceLocation
{
  public static class ServiceLocator
  {
    public static IServiceProvider Current { get; set; }

    public static T GetInstance<T>(this IServiceProvider services) => services.GetRequiredService<T>();
  }
}

namespace EPiServer.Logging
{
  public interface ILogger
  {
    void Debug(string message);
    void Information(string message);
    void Error(string message);
  }

  public static class LogManager
  {
    public static ILogger GetLogger() => new ConsoleLogger();

    private class ConsoleLogger : ILogger
    {
      public void Debug(string message) => Console.WriteLine("DEBUG " + message);
      public void Information(string message) => Console.WriteLine("INFO " + message);
      public void Error(string message) => Console.WriteLine("ERROR " + message);
    }
  }
}

namespace EPiServer.Framework.Localization
{
  public class LocalizationService
  {
    public static LocalizationService Current { get; } = new();

    private readonly List<XElement> _languages = Directory
      .GetFiles(Path.Combine(AppContext.BaseDirectory, "lang"), "*.xml")
      .SelectMany(f => XDocument.Load(f).Root.Elements("language"))
      .ToList();

    public string GetStringByCulture(string resourceKey, CultureInfo culture) =>
      GetStringByCulture(resourceKey, $"[Missing text '{resourceKey}' for '{culture.Name}']", culture);

    public string GetStringByCulture(string resourceKey, string fallback, CultureInfo culture)
    {
      // The culture's own language first, then its parents (sv-SE, then sv).
      for (var c = culture; !Equals(c, CultureInfo.InvariantCulture); c = c.Parent)
      {
        foreach (var language in _languages.Where(l => string.Equals((string)l.Attribute("id"), c.Name, StringComparison.OrdinalIgnoreCase)))
        {
          var element = resourceKey.Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Aggregate(language, (e, name) => e?.Element(name));
          if (element != null) return element.Value;
        }
      }
      return fallback;
    }
  }
}
