/*
 * Stand-in for the CMS host's content API: content items kept in memory (each save logged to the
 * console), the content types and enabled languages taken from the site's configuration
 * ("ContentTypes": id to class name; "Languages": culture names, the master language first).
 */
using System.Collections.Concurrent;
using System.Globalization;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Data.Entity;
using EPiServer.Logging;
using Microsoft.Extensions.Configuration;

namespace EPiServer.Core
{
  public class ContentReference(int id)
  {
    public int ID { get; } = id;

    public override string ToString() => ID.ToString();
  }

  public enum VersionStatus { CheckedOut, Published }

  public interface IContent
  {
    string Name { get; set; }
    ContentReference ContentLink { get; set; }
    ContentReference ParentLink { get; set; }
    int ContentTypeID { get; set; }
    CultureInfo Language { get; set; }
    VersionStatus Status { get; set; }
  }

  public class PageData : IContent, IReadOnly
  {
    public string Name { get; set; }
    public ContentReference ContentLink { get; set; }
    public ContentReference ParentLink { get; set; }
    public int ContentTypeID { get; set; }
    public CultureInfo Language { get; set; }
    public VersionStatus Status { get; set; }

    public object CreateWritableClone() => MemberwiseClone();
  }
}

namespace EPiServer.Data.Entity
{
  public interface IReadOnly
  {
    object CreateWritableClone();
  }
}

namespace EPiServer.DataAccess
{
  public enum SaveAction { Draft, Publish }
}

namespace EPiServer.DataAbstraction
{
  public class LanguageBranch
  {
    public CultureInfo Culture { get; set; }
  }

  public interface ILanguageBranchRepository
  {
    IList<LanguageBranch> ListEnabled();
  }

  public class LanguageBranchRepository(IConfiguration configuration) : ILanguageBranchRepository
  {
    public IList<LanguageBranch> ListEnabled() => configuration.GetSection("Languages").Get<string[]>()
      .Select(name => new LanguageBranch { Culture = CultureInfo.GetCultureInfo(name) }).ToList();
  }
}

namespace EPiServer
{
  public interface IContentLoader
  {
    IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language);
  }

  public interface IContentRepository : IContentLoader
  {
    T GetDefault<T>(ContentReference parentLink, int contentTypeID, CultureInfo language);
    ContentReference Save(IContent content, SaveAction action);
  }

  public class ContentRepository(IConfiguration configuration) : IContentRepository
  {
    private readonly ConcurrentDictionary<int, IContent> _items = new();
    private readonly ILogger _logger = LogManager.GetLogger();
    private int _lastId;

    /// <summary>
    /// Hands out the stored objects themselves, never marked read-only, whereas content loaded from
    /// the CMS is read-only and must be cloned before it can be changed.
    /// </summary>
    public IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) =>
      _items.Values.Where(c => c.ParentLink.ID == contentLink.ID && Equals(c.Language, language)).OfType<T>();

    public T GetDefault<T>(ContentReference parentLink, int contentTypeID, CultureInfo language)
    {
      // The configured class of the content type decides what is made.
      var content = (IContent)Activator.CreateInstance(Type.GetType(configuration[$"ContentTypes:{contentTypeID}"], true));
      content.ParentLink = parentLink;
      content.ContentTypeID = contentTypeID;
      content.Language = language;
      return (T)content;
    }

    public ContentReference Save(IContent content, SaveAction action)
    {
      content.ContentLink ??= new ContentReference(Interlocked.Increment(ref _lastId));
      content.Status = action == SaveAction.Publish ? VersionStatus.Published : VersionStatus.CheckedOut;
      // Each save overwrites the one stored item under its ID; the CMS instead keeps a new version
      // for each save, with its own work id.
      _items[content.ContentLink.ID] = content;
      var properties = content.GetType().GetProperties().Where(p => p.DeclaringType != typeof(PageData))
        .Select(p => $"{p.Name}={p.GetValue(content)}");
      _logger.Information($"Saved content {content.ContentLink} under {content.ParentLink}, type {content.ContentTypeID}, " +
        $"language {content.Language}, {content.Status}: Name={content.Name}, {string.Join(", ", properties)}");
      return content.ContentLink;
    }
  }
}
